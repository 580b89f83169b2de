namespace TableUsers
{
    /// <summary>
    /// A user seated at a table.
    /// </summary>
    internal class TableUser
    {
        private long userId;

        public string Name { get; set; }

        public long GetUserId() => userId;

        public void SetUserId(long value) => userId = value;
    }
}
