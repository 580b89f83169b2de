// Stand-in for the HandHistories library (third-party, not served): written from this project's callers.
using HandHistories.Objects.Cards;

namespace HandHistories.Objects.Actions
{
    /// <summary>An all-in (type ALL_IN) that remembers whether it called, bet or raised.</summary>
    public class AllInAction : HandAction
    {
        /// <summary>The flag and action number are passed as false and 0 (see HandAction).</summary>
        public AllInAction(string playerName, decimal amount, Street street, bool isRaiseAllIn, HandActionType sourceActionType, int actionNumber)
            : base(playerName, HandActionType.ALL_IN, amount, street, true, actionNumber)
        {
            SourceActionType = sourceActionType;
        }

        /// <summary>CALL, BET or RAISE; HandHistoryUtils.UpdateAllInActions sets it from the street's bets.</summary>
        public HandActionType SourceActionType { get; internal set; }
    }
}
