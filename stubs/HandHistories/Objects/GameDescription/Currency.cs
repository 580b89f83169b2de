// Stand-in for the HandHistories library (third-party, not served): written from this project's callers.
namespace HandHistories.Objects.GameDescription
{
    /// <summary>Currencies; the code only names All.</summary>
    public enum Currency
    {
        All
    }
}
