namespace WindowLocation
{
    /// <summary>
    /// Window controller service; registered as a singleton, nothing resolves it yet.
    /// </summary>
    internal interface IWindowController
    {
    }
}
