// Stand-in for the HandHistories library (third-party, not served): written from this project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using HandHistories.Objects.Actions;
using HandHistories.Objects.Cards;
using HandHistories.Objects.GameDescription;
using HandHistories.Objects.Players;

namespace HandHistories.Objects.Hand
{
    /// <summary>One hand: game, table, players, actions in order, board and pot.</summary>
    public class HandHistory
    {
        private Player hero;

        public long HandId { get; set; }

        public DateTime DateOfHandUtc { get; set; }

        public GameDescriptor GameDescription { get; set; }

        public string TableName { get; set; }

        public int DealerButtonPosition { get; set; }

        public PlayerList Players { get; set; } = new PlayerList();

        /// <summary>Setting the hero also sets HeroName to the hero's name.</summary>
        public Player Hero
        {
            get { return hero; }
            set
            {
                hero = value;
                HeroName = value?.PlayerName;
            }
        }

        public string HeroName { get; set; }

        public List<HandAction> HandActions { get; } = new List<HandAction>();

        public IEnumerable<HandAction> WinningActions
        {
            get { return HandActions.Where(a => a.IsWinningsAction); }
        }

        public BoardCards CommunityCards { get; set; } = new BoardCards();

        /// <summary>The boards of the further runs when the board was run more than once.</summary>
        public BoardCards[] CommunityCardsMultipleRun { get; set; }

        public bool IsRunItMultiple
        {
            get { return CommunityCardsMultipleRun != null && CommunityCardsMultipleRun.Length > 0; }
        }

        public decimal? TotalPot { get; set; }

        /// <summary>Set by HandHistoryUtils.CalculateRake.</summary>
        public decimal? Rake { get; internal set; }
    }
}
