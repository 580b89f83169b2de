namespace AlraNor.Common.WinApi
{
    /// <summary>
    /// ShowWindow's nCmdShow values.
    /// </summary>
    internal enum ShowWindowCommands
    {
        Show = 5,
    }
}
