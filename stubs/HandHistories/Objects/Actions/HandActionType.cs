// Stand-in for the HandHistories library (third-party, not served): written from this project's callers.
namespace HandHistories.Objects.Actions
{
    /// <summary>The kinds of action a hand holds.</summary>
    public enum HandActionType
    {
        ANTE,
        SMALL_BLIND,
        BIG_BLIND,
        POSTS,
        STRADDLE,
        FOLD,
        CHECK,
        CALL,
        BET,
        RAISE,
        ALL_IN,
        UNCALLED_BET,
        SHOW,
        WINS
    }
}
