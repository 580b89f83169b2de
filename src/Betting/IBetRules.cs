namespace Betting
{
    /// <summary>
    /// Bet rules service; registered, nothing resolves it yet.
    /// </summary>
    internal interface IBetRules
    {
    }
}
