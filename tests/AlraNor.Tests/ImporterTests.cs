using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using AlraNor.Entities;
using AlraNor.Importers;
using HandContexts;
using HandHistories.Objects.Actions;
using HandHistories.Objects.Cards;
using HandHistories.Objects.GameDescription;
using HandHistories.Objects.Hand;
using HandHistories.Objects.Players;
using HandHistoryImport;
using Microsoft.Practices.ServiceLocation;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AlraNor.Tests
{
    /// <summary>
    /// The "app" collection runs these tests one at a time with the other classes that share the
    /// container, the settings file and the log.
    /// </summary>
    [Collection("app")]
    public class ImporterTests : IDisposable
    {
        /// <summary>
        /// Relative output paths the importers write to. Dispose deletes them so each test starts
        /// with no earlier hand to append to.
        /// </summary>
        private static readonly string IpokerFile = Path.Combine("s18802", "s18868_ImpTable_s18886");
        private static readonly string TextFolder = Path.Combine("s18832", "PPPoker");
        /// <summary>
        /// The DH importer's private channel field. Tests read and set it through reflection to
        /// plug in a recording service.
        /// </summary>
        private static readonly FieldInfo Channel = typeof(DHImport.HandHistoryImporter).GetField("importerService", BindingFlags.Instance | BindingFlags.NonPublic);

        public void Dispose()
        {
            foreach (var file in new[] { IpokerFile, Path.Combine(TextFolder, "ImpTable.txt"), Path.Combine(TextFolder, "T900.txt") })
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void IpokerImportWritesTheTableFileAndANextHandKeepsIt()
        {
            var importer = Importer(DatabaseType.HM2, OutputFormat.IPoker);
            importer.Import(Hand(501, Game(null), IntPtr.Zero));
            var doc = new XmlDocument();
            doc.Load(IpokerFile);
            Assert.Equal("501", doc.SelectSingleNode("session/game/@gamecode").Value);
            Assert.Equal("p1 p2 p3", Join(doc, "//player/@name"));
            // Ann's two cards, then Bob's two, then the five board cards. Cid's empty hole cards
            // add no node.
            Assert.Equal("HA SK DQ CQ C2 H7 S9 DJ C3", Join(doc, "//cards"));
            // One entry per betting action, in the order they were added, as player/type/sum. The
            // WINS action adds none.
            Assert.Equal("p1/1/0.5 p2/2/1 p3/0/0 p1/3/0.5 p2/4/0 p1/5/2 p2/3/2 p1/4/0 p2/4/0 p1/5/4 p2/3/4",
                string.Join(" ", doc.SelectNodes("//action").Cast<XmlElement>().Select(a => $"{a.GetAttribute("player")}/{a.GetAttribute("type")}/{a.GetAttribute("sum")}")));

            // A later hand of the table goes into the existing file; it never replaces it.
            importer.Import(Hand(502, Game(null), IntPtr.Zero));
            doc.Load(IpokerFile);
            // Checks that the first hand's game node is still there, not merely that the file
            // exists.
            Assert.NotNull(doc.SelectSingleNode("session/game[@gamecode='501']"));
        }

        [Fact]
        public void PokerStarsImportAppendsTheHandAsText()
        {
            Importer(DatabaseType.PT4, OutputFormat.PokerStars).Import(Hand(601, Game(null), IntPtr.Zero));
            // Lines use the nicks (Ann, Bob, Cid), not the player names p1 to p3. The two empty
            // entries mean the file ends with two line breaks after the hand.
            var expected = new[]
            {
                "Game #601, No Limit Hold'em (0.5/1) - 2024-05-01 12:00:00", "ImpTable Max 6 Seat #5 is the button",
                "Seat 1: Ann ($100 in chips)", "Seat 3: Bob ($80 in chips)", "Seat 5: Cid ($50 in chips)",
                "Ann: posts small blind $0.5", "Bob: posts big blind $1", "** Dealing Preflop **", "Dealt to Ann [Ah, Ks]",
                "Cid: folds", "Ann: calls $0.5", "Bob: checks", "*** FLOP *** [2c, 7h, 9s]", "Ann: bets $2", "Bob: calls $2",
                "*** TURN *** [2c, 7h, 9s] [Jd]", "Ann: checks", "Bob: checks", "*** RIVER *** [2c, 7h, 9s] [Jd] [3c]",
                "Ann: bets $4", "Bob: calls $4", "** Showdown **", "Ann: shows [Ah, Ks]", "Bob: shows [Qd, Qc]",
                "Ann collected $14 Pot", "** Summary **", "Total Pot($14) | Rake $0", "[2c, 7h, 9s, Jd, 3c]",
                "Seat 1: Ann (small blind) showed [Ah, Ks] and won ($14)", "Seat 3: Bob (big blind) showed [Qd, Qc] and lost",
                "Seat 5: Cid (button) folded before Flop (did not play the hand)", "", "",
            };
            // The table name "[B]ImpTable " becomes ImpTable in both the file name and the header.
            // The bracketed prefix and the trailing space are dropped.
            Assert.Equal(string.Join(Environment.NewLine, expected), File.ReadAllText(Path.Combine(TextFolder, "ImpTable.txt")));
        }

        [Fact]
        public void TournamentHandHeaderCarriesIdBuyInGameLevelAndDate()
        {
            // Buy-in 9 with rake 1 prints as "$9+$1". The file is named after the tournament id,
            // and tournament stacks print without "$".
            var tournament = new TournamentDescriptor { TournamentId = "T900", BuyIn = Buyin.FromBuyinRake(9m, 1m, Currency.All, false, 0m) };
            Importer(DatabaseType.PT4, OutputFormat.PokerStars).Import(Hand(602, Game(tournament), IntPtr.Zero));
            Assert.Equal(new[] { "Game #602, #T900, $9+$1 (No Limit Hold'em) - Level: 0.5/1, 2024-05-01 12:00:00", "T900 - ImpTable Max 6 Seat #5 is the button", "Seat 1: Ann (100 in chips)" },
                File.ReadLines(Path.Combine(TextFolder, "T900.txt")).Take(3));
        }

        [Fact]
        public void FormatterWritesEachRunsBoardThePotsAndTheOmahaNames()
        {
            var formatter = new HandHistoryFormatting.HandHistoryFormatter(false);
            var hand = Hand(603, Game(null), IntPtr.Zero).GetHandHistory();
            // A second winner of 4 makes the summary list a side pot of $4 next to the main pot.
            hand.HandActions.Add(new WinningsAction("p2", HandActionType.WINS, 4m, 1, 0));
            // A full five-card second run is printed as its own board, split into flop, turn and
            // river.
            hand.CommunityCardsMultipleRun = new[] { BoardCards.FromCards(Cards("Ac Ad Ah Kc Kd")) };
            var text = formatter.FormatHand(hand);
            Assert.Contains("Board [Ac, Ad, Ah] [Kc] [Kd]", text);
            Assert.Contains("Total Pot($14 Main pot , $14 Side pot , $4) | Rake $0", text);

            // A second run of the river alone keeps the first run's turn.
            hand.CommunityCardsMultipleRun = new[] { BoardCards.FromCards(Cards("Kd")) };
            Assert.Contains("Board [2c, 7h, 9s] [Jd] [Kd]", formatter.FormatHand(hand));

            // The five-card and four-card Omaha variants print under the plain Omaha names.
            Assert.Equal("No Limit Omaha|No Limit Omaha|Pot Limit Omaha", string.Join("|",
                new[] { GameType.NoLimitOmaha, GameType.NoLimitOmaha5P, GameType.PotLimitOmaha4P }.Select(HandHistoryFormatting.HandHistoryFormatter.GetGameTypeName)));
        }

        [Fact]
        public void DhImportSendsSiteWindowSessionAndSerializedHand()
        {
            var importer = Importer(DatabaseType.DH, OutputFormat.PokerStars);
            var service = new Service();
            Channel.SetValue(importer, service);
            var tournament = new TournamentDescriptor { TournamentId = "T900" };
            // A cash game, a tournament and a missing description each send one hand. The session
            // is the tournament id for the tournament, and only the window handle when there is no
            // description.
            foreach (var game in new[] { Game(null), Game(tournament), null })
            {
                importer.Import(Hand(801, game, (IntPtr)4242));
            }

            Assert.Equal(new[] { "s8316_4242_77", "T900", "4242" }, service.Hands.Select(d => d.Session));
            Assert.All(service.Hands, d => Assert.Equal("PPPoker/4242", d.PokerSite + "/" + d.WindowHandle));
            var hand = JObject.Parse(service.Hands[0].HandText);
            // The serialized hand keeps the raw table name, prefix and trailing space included. It
            // lists player names, not nicks.
            Assert.Equal("801 [B]ImpTable  p1 p2 p3", $"{hand["HandId"]} {hand["TableName"]} {string.Join(" ", hand["Players"].Select(p => p["PlayerName"]))}");
        }

        [Fact]
        public void DhServiceFailureIsLoggedAndTheNextCallOpensANewChannel()
        {
            var importer = new Dh();
            importer.Import(Hand(811, Game(null), (IntPtr)4242));
            // The first channel now throws. Hand 812 is lost and logged, and the channel is
            // dropped, so 813 goes to a second, newly opened channel.
            importer.Opened[0].Fail = true;
            importer.Import(Hand(812, Game(null), (IntPtr)4242));
            importer.Import(Hand(813, Game(null), (IntPtr)4242));

            // Hand ids per channel: the first saw 811 and the second saw 813. 812 reached neither.
            Assert.Equal("811|813", string.Join("|", importer.Opened.Select(s => string.Join(" ", s.Hands.Select(d => (long)JObject.Parse(d.HandText)["HandId"])))));
            string log = File.ReadAllText(Path.Combine("Logs", DateTime.Now.ToString("yyyyMMdd") + ".log"));
            // The error entry names the importer type and holds the failed hand's id 812.
            Assert.Contains("ERROR AlraNor.Tests.ImporterTests+Dh - s31400_812_", log);

            // The second channel throws on closing window 1 and is dropped. Window 2 then goes to
            // a third channel, and window 1 is not retried.
            importer.Opened[1].Fail = true;
            importer.ReleaseWindows(new nint[] { 1, 2 });
            Assert.Equal(new[] { 2 }, importer.Opened[2].Closed);
        }

        [Fact]
        public void HandWithoutGameDescriptionIsTitledAsACashTable()
        {
            var importer = new Titled();
            importer.Import(Hand(701, null, IntPtr.Zero));
            // A null GameDescription must not throw. The title falls back to the cash-table form.
            Assert.Equal("CC: ImpTable - 0 (PPPokerCC (c)www.vendor.example)", Assert.Single(importer.Titles));
        }

        /// <summary>
        /// Importers are registered under the export file name built from the database and the
        /// format, so each pair resolves its own importer.
        /// </summary>
        private static IHandHistoryImporter Importer(DatabaseType database, OutputFormat format) =>
            ServiceLocator.Current.GetInstance<IHandHistoryImporter>(Exporting.ExportNameFormatter.FormatFileName(database, format));

        private static string Join(XmlDocument doc, string xPath) => string.Join(" ", doc.SelectNodes(xPath).Cast<XmlNode>().Select(n => n.InnerText));

        private static GameDescriptor Game(TournamentDescriptor tournament) =>
            new GameDescriptor(EnumPokerSites.PPPoker, GameType.NoLimitHoldem, Limit.FromSmallBlindBigBlind(0.5m, 1m, Currency.All, false, 0m),
                TableType.FromTableTypeDescriptions(), SeatType.FromMaxPlayers(6, false), tournament) { Identifier = 77 };

        // Showdown: Ann (seat 1, small blind, hero) beats Bob (seat 3, big blind); Cid (seat 5, button) folds.
        private static HandContext Hand(long id, GameDescriptor game, IntPtr window)
        {
            var hand = new HandHistory { HandId = id, DateOfHandUtc = new DateTime(2024, 5, 1, 12, 0, 0), GameDescription = game, TableName = "[B]ImpTable ", DealerButtonPosition = 5, TotalPot = 14m };
            hand.Players.AddRange(new[] { Seat("p1", "Ann", 1, 100m, "Ah Ks"), Seat("p2", "Bob", 3, 80m, "Qd Qc"), Seat("p3", "Cid", 5, 50m, "") });
            hand.Hero = hand.Players[0];
            hand.Players[0].Win = 14m;
            hand.CommunityCards = BoardCards.FromCards(Cards("2c 7h 9s Jd 3c"));
            // Each entry is "player type amount street". As the expected text shows, streets 1 to
            // 4 are preflop, flop, turn and river.
            foreach (var action in "p1 SMALL_BLIND 0.5 1|p2 BIG_BLIND 1 1|p3 FOLD 0 1|p1 CALL 0.5 1|p2 CHECK 0 1|p1 BET 2 2|p2 CALL 2 2|p1 CHECK 0 3|p2 CHECK 0 3|p1 BET 4 4|p2 CALL 4 4".Split('|'))
            {
                var f = action.Split(' ');
                hand.HandActions.Add(new HandAction(f[0], (HandActionType)Enum.Parse(typeof(HandActionType), f[1]), decimal.Parse(f[2], CultureInfo.InvariantCulture), (Street)int.Parse(f[3]), false, 0));
            }

            hand.HandActions.Add(new WinningsAction("p1", HandActionType.WINS, 14m, 0, 0));
            var context = new HandContext();
            context.SetHandHistory(hand);
            context.SetWindowHandle(window);
            return context;
        }

        private static Player Seat(string name, string nick, int seat, decimal stack, string cards) =>
            new Player { PlayerName = name, PlayerNick = nick, SeatNumber = seat, StartingStack = stack, HoleCards = HoleCards.FromCards(name, Cards(cards)) };

        /// <summary>
        /// Card index is suit * 13 + rank, with suits in c d h s order and ranks from 2 to A. "Ks"
        /// is 3 * 13 + 11 = 50 and "2c" is 0.
        /// </summary>
        private static Card[] Cards(string text) =>
            text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(c => Card.GetCardFromIntValue("cdhs".IndexOf(c[1]) * 13 + "23456789TJQKA".IndexOf(c[0]))).ToArray();

        private sealed class Service : IDHImporterService
        {
            public readonly List<HandHistoryDto> Hands = new List<HandHistoryDto>();
            public readonly List<int> Closed = new List<int>();

            public bool Fail { get; set; }

            /// <summary>
            /// Fail throws before anything is recorded, so a failed hand never appears in Hands.
            /// </summary>
            public void ImportHandHistory(HandHistoryDto handHistory)
            {
                if (Fail)
                {
                    throw new InvalidOperationException("pipe closed");
                }

                Hands.Add(handHistory);
            }

            public void CloseHUD(int windowHandle)
            {
                if (Fail)
                {
                    throw new InvalidOperationException("pipe closed");
                }

                Closed.Add(windowHandle);
            }

            public void ShowHUD(EnumPokerSites site, int windowHandle, string text) => throw new NotSupportedException();
        }

        // Mono has no client for the named-pipe binding: each channel opened is a recording service.
        private sealed class Dh : DHImport.HandHistoryImporter
        {
            public readonly List<Service> Opened = new List<Service>();

            /// <summary>
            /// A new service opens only while the field is null: on the first call, and after the
            /// importer has dropped a failed channel.
            /// </summary>
            protected override void EnsureChannel()
            {
                if (Channel.GetValue(this) == null)
                {
                    Opened.Add(new Service());
                    Channel.SetValue(this, Opened.Last());
                }
            }
        }

        private sealed class Titled : HandCapture.HandHistoryImporter
        {
            public readonly List<string> Titles = new List<string>();

            protected override void TrackWindow(IntPtr pokerWindowHandle, string title)
            {
                // The title is recorded before the base call, so it is kept even if tracking
                // throws.
                Titles.Add(title);
                base.TrackWindow(pokerWindowHandle, title);
            }
        }
    }
}
