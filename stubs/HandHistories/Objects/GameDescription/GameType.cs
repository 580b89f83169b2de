// Stand-in for the HandHistories library (third-party, not served): written from this project's callers.
namespace HandHistories.Objects.GameDescription
{
    /// <summary>The poker variants the code names.</summary>
    public enum GameType
    {
        NoLimitHoldem,
        NoLimitHoldem6P,
        FixedLimitHoldem,
        SpreadLimitHoldem,
        PotLimitHoldem,
        NoLimitOmaha,
        NoLimitOmaha4P,
        NoLimitOmaha5P,
        PotLimitOmaha,
        PotLimitOmaha4P,
        PotLimitOmahaEvPlo,
        PotLimitOmahaHiLo,
        FiveCardPotLimitOmaha,
        FiveCardPotLimitOmahaHiLo,
        FixedLimitOmaha,
        FixedLimitOmaha8,
        FixedLimitEvHi6P,
        FixedLimitEvHiLo3P
    }
}
