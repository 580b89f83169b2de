// Stand-in for the HandHistories library (third-party, not served): written from this project's callers.
using HandHistories.Objects.Cards;

namespace HandHistories.Objects.Actions
{
    /// <summary>What a player collects from one pot, at showdown.</summary>
    public class WinningsAction : HandAction
    {
        public WinningsAction(string playerName, HandActionType handActionType, decimal amount, int potNumber, int actionNumber)
            : base(playerName, handActionType, amount, Street.Showdown, false, actionNumber)
        {
            PotNumber = potNumber;
        }

        public int PotNumber { get; }
    }
}
