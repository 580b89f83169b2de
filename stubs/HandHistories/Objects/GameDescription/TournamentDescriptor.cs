// Stand-in for the HandHistories library (third-party, not served): written from this project's callers.
using System;

namespace HandHistories.Objects.GameDescription
{
    /// <summary>The tournament a hand belongs to and the hero's result in it.</summary>
    public class TournamentDescriptor
    {
        public string TournamentId { get; set; }

        public string TournamentName { get; set; }

        public DateTime StartDate { get; set; }

        public Buyin BuyIn { get; set; }

        public decimal Rebuy { get; set; }

        public decimal Addon { get; set; }

        public decimal Bounty { get; set; }

        public decimal TotalPrize { get; set; }

        public decimal Winning { get; set; }

        public int FinishPosition { get; set; }

        public TournamentSpeed Speed { get; set; }

        public AlraNor.Entities.TournamentsTags? TournamentsTags { get; set; }
    }
}
