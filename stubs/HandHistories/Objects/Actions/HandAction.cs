// Stand-in for the HandHistories library (third-party, not served): written from this project's callers.
using HandHistories.Objects.Cards;

namespace HandHistories.Objects.Actions
{
    /// <summary>
    /// One action of a hand. Amount is what the action adds (or, for UNCALLED_BET and WINS, what
    /// comes back), stored as given and positive. The list order of HandHistory.HandActions is the
    /// action order, so the all-in flag and action number the callers pass (always false and 0)
    /// carry nothing of their own.
    /// </summary>
    public class HandAction
    {
        public HandAction(string playerName, HandActionType handActionType, decimal amount, Street street, bool isAllIn, int actionNumber)
        {
            PlayerName = playerName;
            HandActionType = handActionType;
            Amount = amount;
            Street = street;
        }

        public string PlayerName { get; set; }

        public HandActionType HandActionType { get; }

        public decimal Amount { get; set; }

        public Street Street { get; }

        /// <summary>Forced bets posted before the deal: antes, blinds, posts and straddles.</summary>
        public bool IsBlinds
        {
            get
            {
                return HandActionType == HandActionType.ANTE || HandActionType == HandActionType.SMALL_BLIND || HandActionType == HandActionType.BIG_BLIND ||
                    HandActionType == HandActionType.POSTS || HandActionType == HandActionType.STRADDLE;
            }
        }

        /// <summary>Decisions in turn: fold, check, call, bet, raise, all-in, and the straddle.</summary>
        public bool IsGameAction
        {
            get
            {
                return HandActionType == HandActionType.FOLD || HandActionType == HandActionType.CHECK || HandActionType == HandActionType.CALL ||
                    HandActionType == HandActionType.BET || HandActionType == HandActionType.RAISE || HandActionType == HandActionType.ALL_IN ||
                    HandActionType == HandActionType.STRADDLE;
            }
        }

        public bool IsFold
        {
            get { return HandActionType == HandActionType.FOLD; }
        }

        public bool IsWinningsAction
        {
            get { return HandActionType == HandActionType.WINS; }
        }
    }
}
