namespace NativeMessages
{
    /// <summary>
    /// Window message identifier passed to CommandLineParser.WindowMessageHandler.
    /// </summary>
    internal enum WindowMessage : uint
    {
    }
}
