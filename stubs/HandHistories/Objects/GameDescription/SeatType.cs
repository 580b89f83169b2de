// Stand-in for the HandHistories library (third-party, not served): written from this project's callers.
namespace HandHistories.Objects.GameDescription
{
    /// <summary>How many seats the table has.</summary>
    public class SeatType
    {
        public int MaxPlayers { get; private set; }

        /// <summary>The count is taken as given. The only caller passes false for the flag, and nothing here depends on it.</summary>
        public static SeatType FromMaxPlayers(int maxPlayers, bool flag)
        {
            return new SeatType {MaxPlayers = maxPlayers};
        }
    }
}
