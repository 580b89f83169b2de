// Stand-in for the HandHistories library (third-party, not served): written from this project's callers.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using HandHistories.Converters.Ipoker;
using HandHistories.Objects.Actions;
using HandHistories.Objects.Cards;
using HandHistories.Objects.Hand;
using HandHistories.Objects.Players;

namespace HandHistories.Converters
{
    /// <summary>
    /// Writes a hand as an iPoker hand-history document: a session with general info and one game
    /// (hand id, start date, players, then round 0 with blinds and antes, round 1 with pocket cards
    /// and preflop actions, rounds 2 to 4 with flop, turn and river). Only what the hand holds is
    /// written; uncalled bets, shows and winnings are in the players' bet and win.
    /// </summary>
    public class IpokerConverter
    {
        private static readonly Dictionary<HandActionType, int> ActionTypes = new Dictionary<HandActionType, int>
        {
            {HandActionType.FOLD, 0},
            {HandActionType.SMALL_BLIND, 1},
            {HandActionType.BIG_BLIND, 2},
            {HandActionType.POSTS, 2},
            {HandActionType.STRADDLE, 2},
            {HandActionType.CALL, 3},
            {HandActionType.CHECK, 4},
            {HandActionType.BET, 5},
            {HandActionType.ALL_IN, 7},
            {HandActionType.ANTE, 15},
            {HandActionType.RAISE, 23}
        };

        public IpokerHand Convert(HandHistory hand)
        {
            var document = new XmlDocument();
            var game = hand.GameDescription;
            var tournament = game?.Tournament;
            var session = Add(document, "session", null);
            session.SetAttribute("sessioncode", tournament != null ? tournament.TournamentId : hand.TableName);
            var general = Add(session, "general", null);
            if (game != null)
            {
                var type = game.GameType.ToString();
                var limit = type.Contains("NoLimit") ? "NL" : type.Contains("PotLimit") ? "PL" : "FL";
                Add(general, "gametype", $"{(type.Contains("Omaha") ? "Omaha" : "Holdem")}{(type.Contains("HiLo") ? " Hi-Lo" : "")} {limit} {Money(game.Limit.SmallBlind)}/{Money(game.Limit.BigBlind)}");
            }
            if (hand.TableName != null) Add(general, "tablename", hand.TableName);
            if (game != null)
            {
                Add(general, "smallblind", Money(game.Limit.SmallBlind));
                Add(general, "bigblind", Money(game.Limit.BigBlind));
                if (game.Limit.Ante > 0m) Add(general, "ante", Money(game.Limit.Ante));
            }
            Add(general, "startdate", Date(hand));
            if (hand.HeroName != null) Add(general, "nickname", hand.HeroName);
            if (tournament != null)
            {
                Add(general, "tournamentcode", tournament.TournamentId);
                Add(general, "tournamentname", tournament.TournamentName);
                Add(general, "buyin", $"{Money(tournament.BuyIn.PrizePoolValue)}+{Money(tournament.BuyIn.Rake)}");
            }

            var gameElement = Add(session, "game", null);
            gameElement.SetAttribute("gamecode", hand.HandId.ToString(CultureInfo.InvariantCulture));
            var gameGeneral = Add(gameElement, "general", null);
            Add(gameGeneral, "startdate", Date(hand));
            var players = Add(gameGeneral, "players", null);
            foreach (var player in hand.Players.OrderBy(p => p.SeatNumber))
            {
                var element = Add(players, "player", null);
                element.SetAttribute("seat", player.SeatNumber.ToString(CultureInfo.InvariantCulture));
                element.SetAttribute("name", player.PlayerName);
                element.SetAttribute("chips", Money(player.StartingStack));
                element.SetAttribute("dealer", player.SeatNumber == hand.DealerButtonPosition ? "1" : "0");
                element.SetAttribute("win", Money(player.Win));
                element.SetAttribute("bet", Money(player.Bet));
            }

            // Round 0 holds the forced bets; rounds 1 to 4 are preflop to river (the Street values).
            var actionNumber = 0;
            for (var no = 0; no <= 4; no++)
            {
                var actions = hand.HandActions.Where(a => ActionTypes.ContainsKey(a.HandActionType) && (a.IsBlinds ? 0 : (int) a.Street) == no).ToList();
                var boardStart = no == 2 ? 0 : no;
                var boardCount = no == 2 ? 3 : 1;
                var hasBoard = no >= 2 && hand.CommunityCards.Count >= boardStart + boardCount;
                var pockets = no == 1 ? hand.Players.Where(p => p.hasHoleCards).ToList() : new List<Player>();
                if (actions.Count == 0 && !hasBoard && pockets.Count == 0) continue;
                var round = Add(gameElement, "round", null);
                round.SetAttribute("no", no.ToString(CultureInfo.InvariantCulture));
                if (hasBoard) AddCards(round, (CardsType) (no - 1), hand.CommunityCards.Skip(boardStart).Take(boardCount), null);
                foreach (var player in pockets) AddCards(round, CardsType.Pocket, player.HoleCards, player.PlayerName);
                foreach (var action in actions)
                {
                    var element = Add(round, "action", null);
                    element.SetAttribute("no", (++actionNumber).ToString(CultureInfo.InvariantCulture));
                    element.SetAttribute("player", action.PlayerName);
                    element.SetAttribute("type", ActionTypes[action.HandActionType].ToString(CultureInfo.InvariantCulture));
                    element.SetAttribute("sum", Money(action.Amount));
                }
            }
            return new IpokerHand(document);
        }

        private static XmlElement Add(XmlNode parent, string name, string text)
        {
            var element = (parent as XmlDocument ?? parent.OwnerDocument).CreateElement(name);
            if (text != null) element.InnerText = text;
            parent.AppendChild(element);
            return element;
        }

        /// <summary>iPoker writes a card as suit then rank, for example "HA" or "D10".</summary>
        private static void AddCards(XmlElement round, CardsType type, IEnumerable<Card> cards, string playerName)
        {
            var element = Add(round, "cards", string.Join(" ", cards.Select(c => c.Suit.ToUpperInvariant() + (c.Rank == "T" ? "10" : c.Rank))));
            element.SetAttribute("type", type.ToString());
            if (playerName != null) element.SetAttribute("player", playerName);
        }

        private static string Money(decimal amount)
        {
            return amount.ToString(CultureInfo.InvariantCulture);
        }

        private static string Date(HandHistory hand)
        {
            return hand.DateOfHandUtc.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
