namespace Mapping
{
    /// <summary>
    /// Hand mapping produced by IHandTextConverter.
    /// </summary>
    internal class HandMapping
    {
    }
}
