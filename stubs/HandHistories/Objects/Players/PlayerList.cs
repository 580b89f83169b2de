// Stand-in for the HandHistories library (third-party, not served): written from this project's callers.
using System.Collections.Generic;

namespace HandHistories.Objects.Players
{
    /// <summary>The players of a hand, also found by name.</summary>
    public class PlayerList : List<Player>
    {
        /// <summary>The player with this name, or null.</summary>
        public Player this[string playerName]
        {
            get { return Find(p => p.PlayerName == playerName); }
        }
    }
}
