namespace ClientPaths
{
    /// <summary>
    /// A hand folder to register with a tracker, with the length value written beside it.
    /// </summary>
    internal class ClientPath
    {
        private long length;

        public string Path { get; set; }

        public long GetLength() => this.length;

        public void SetLength(long length) => this.length = length;
    }
}
