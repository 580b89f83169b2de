namespace HandModels
{
    /// <summary>
    /// Hand summary taken by IHandTextConverter.
    /// </summary>
    internal class HandSummary
    {
    }
}
