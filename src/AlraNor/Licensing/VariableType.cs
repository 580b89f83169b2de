namespace AlraNor.Licensing
{
    /// <summary>
    /// Names of the limit values a licence carries (keys of SecureLicense.Values).
    /// </summary>
    internal enum VariableType
    {
        ExecutableCountCount,
        ExecutableDaysCount
    }
}
