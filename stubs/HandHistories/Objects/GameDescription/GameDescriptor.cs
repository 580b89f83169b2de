// Stand-in for the HandHistories library (third-party, not served): written from this project's callers.
namespace HandHistories.Objects.GameDescription
{
    /// <summary>
    /// What game a hand belongs to: variant, stakes, seats and tournament (the site and table type
    /// are taken but nothing reads them).
    /// </summary>
    public class GameDescriptor
    {
        public GameDescriptor(AlraNor.Entities.EnumPokerSites pokerSite, GameType gameType, Limit limit, TableType tableType, SeatType seatType, TournamentDescriptor tournament)
        {
            GameType = gameType;
            Limit = limit;
            SeatType = seatType;
            Tournament = tournament;
        }

        public GameType GameType { get; }

        public Limit Limit { get; }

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
