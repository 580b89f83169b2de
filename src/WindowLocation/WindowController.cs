namespace WindowLocation
{
    /// <summary>
    /// The registered IWindowController; it has no members.
    /// </summary>
    internal class WindowController : IWindowController
    {
    }
}
