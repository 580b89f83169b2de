// Stand-in for the HandHistories library (third-party, not served): written from this project's callers.
namespace HandHistories.Objects.GameDescription
{
    /// <summary>One trait of a table.</summary>
    public enum TableTypeDescription
    {
        Regular,
        Cap,
        ShortDeck
    }
}
