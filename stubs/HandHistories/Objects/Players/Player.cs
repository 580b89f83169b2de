// Stand-in for the HandHistories library (third-party, not served): written from this project's callers.
using HandHistories.Objects.Cards;

namespace HandHistories.Objects.Players
{
    /// <summary>A seated player of a hand; amounts are in the hand's units.</summary>
    public class Player
    {
        public string PlayerName { get; set; }

        public string PlayerNick { get; set; }

        public int SeatNumber { get; set; }

        public decimal StartingStack { get; set; }

        /// <summary>What the player put into the pot (HandHistoryUtils.CalculateBets).</summary>
        public decimal Bet { get; set; }

        public decimal Win { get; set; }

        public bool IsSittingOut { get; set; }

        public HoleCards HoleCards { get; set; }

        public bool hasHoleCards
        {
            get { return HoleCards != null && HoleCards.Count > 0; }
        }
    }
}
