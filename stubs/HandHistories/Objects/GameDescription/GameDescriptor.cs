// Stand-in for the HandHistories library (third-party, not served): written from this project's callers.
namespace HandHistories.Objects.GameDescription
{
    /// <summary>What game a hand belongs to: site, variant, stakes, table and tournament.</summary>
    public class GameDescriptor
    {
        public GameDescriptor(AlraNor.Entities.EnumPokerSites pokerSite, GameType gameType, Limit limit, TableType tableType, SeatType seatType, TournamentDescriptor tournament)
        {
            PokerSite = pokerSite;
            GameType = gameType;
            Limit = limit;
            TableType = tableType;
            SeatType = seatType;
            Tournament = tournament;
        }

        public AlraNor.Entities.EnumPokerSites PokerSite { get; }

        public GameType GameType { get; }

        public Limit Limit { get; }

        public TableType TableType { get; }

        public SeatType SeatType { get; }

        /// <summary>Null for a cash game.</summary>
        public TournamentDescriptor Tournament { get; }

        public bool IsTournament
        {
            get { return Tournament != null; }
        }

        /// <summary>The site's id of the game (the room id).</summary>
        public long Identifier { get; set; }
    }
}
