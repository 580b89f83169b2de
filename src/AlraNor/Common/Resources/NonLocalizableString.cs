namespace AlraNor.Common.Resources
{
    /// <summary>
    /// A text that is not looked up in the resources, such as an internal error message.
    /// </summary>
    internal class NonLocalizableString
    {
        private readonly string value;

        public NonLocalizableString(string value)
        {
            this.value = value;
        }

        public override string ToString()
        {
            return value;
        }
    }
}
