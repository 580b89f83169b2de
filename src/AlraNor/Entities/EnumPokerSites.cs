namespace AlraNor.Entities
{
    /// <summary>
    /// The poker sites hands come from.
    /// </summary>
    public enum EnumPokerSites
    {
        PPPoker = 0,
    }
}
