using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ActionMessages;
using AlraNor.Entities;
using AlraNor.Importers.PPPoker.Model;
using AlraNor.Settings;
using CaptureHandling;
using Connection;
using DealerInfoMessages;
using EnterRoomMessages;
using HandCardMessages;
using HandContexts;
using HandHistories.Objects.Hand;
using HandHistoryImport;
using Microsoft.Practices.ServiceLocation;
using PacketCaptureHandlers;
using PotTypes;
using PPPokerBase;
using RoomModels;
using RoundModels;
using RoundStartMessages;
using SearchModels;
using SettingsStorage;
using ShowHandMessages;
using ShowMyCardMessages;
using SitDownBroadcastMessages;
using Snapshots;
using Unity;
using UserInfoMessages;
using UserModels;
using RecordFinding;
using Xunit;

namespace AlraNor.Tests
{
    [Collection("app")]
    public class HandTests : IDisposable
    {
        /// <summary>
        /// This test class uses PotType value 0 as its cash game.
        /// </summary>
        private const PotType Cash = 0;
        private readonly AppFixture fixture;

        public HandTests(AppFixture fixture)
        {
            this.fixture = fixture;
        }

        public void Dispose()
        {
            // UseImporter changes the saved database and format, so the defaults are restored
            // after every test.
            ServiceLocator.Current.GetInstance<ISettingsStore>().SaveSettings(new SettingsModel());
        }

        [Fact]
        public void CashHandComesOutAsOneHandHistoryInHundredths()
        {
            var hand = Assert.Single(Convert(Converter(), Enter(Cash).Concat(Play(true, true))));
            Assert.Equal(Frames.Time, hand.DateOfHandUtc);
            Assert.Equal(19480320040096543L, hand.HandId);
            // Stacks are in hundredths (5000 becomes 50), seat numbers are seat ids plus one, and
            // names are the user ids rather than the room names.
            Assert.Equal("1001/50/1 1002/20/3 1003/10/5", Join(hand.Players, p => $"{p.PlayerName}/{p.StartingStack}/{p.SeatNumber}"));
            Assert.Equal(5, hand.DealerButtonPosition);
            Assert.Equal(1m, hand.GameDescription.Limit.BigBlind);
            Assert.Equal("1001 AsKd", hand.Hero.PlayerName + " " + string.Concat(hand.Hero.HoleCards));
            Assert.Equal("2c7h9sJd3c", string.Concat(hand.CommunityCards));
            // Seat 0 puts in 0.5 + 2.5 + 4 + 15 and gets 2 back uncalled, which is 20. Seat 2 puts
            // in 1 + 2 + 4 + 13, which is 20.
            Assert.Equal("SMALL_BLIND/0.5 BIG_BLIND/1 FOLD/0 RAISE/2.5 CALL/2 CHECK/0 BET/4 CALL/4 CHECK/0 CHECK/0 CHECK/0 BET/15 ALL_IN/13 " +
                "UNCALLED_BET/2 SHOW/0 SHOW/0 WINS/39", Join(hand.HandActions, a => $"{a.HandActionType}/{a.Amount}"));
            // The pot is 20 + 20 = 40, the rake is 1, and the winner gets the remaining 39.
            Assert.Equal(40m, hand.TotalPot);
            Assert.Equal(1m, hand.Rake);
        }

        [Fact]
        public void TournamentHandClosesAtTheNextDealerInfoWithItsBuyInSplit()
        {
            var converter = Converter();
            // A tournament hand stays open until the next dealer info, so nothing comes out yet.
            Assert.Empty(Convert(converter, Enter(PotType.Sng).Concat(Play(true, true))));
            var hand = Assert.Single(Convert(converter, new[] { Deal() }));
            var buyIn = hand.GameDescription.Tournament.BuyIn;
            // A buy-in of 1000 and a bounty of 200 hundredths give 10 and 2. The asserted 7 + 1 +
            // 2 adds back up to the 10.
            Assert.Equal("7/1/2", $"{buyIn.PrizePoolValue}/{buyIn.Rake}/{buyIn.KnockoutValue}");
            Assert.Equal(40m, hand.TotalPot);
        }

        [Fact]
        public void FailingQueuedSeatChangeKeepsItsHandAndIsNotRunAgain()
        {
            // A seat change with no user, which is expected to fail when it is applied.
            var sitDownWithoutUser = Frames.Frame(PackageType.SitDownBRC, new SitDownBroadcast { SeatId = 1 });
            // It arrives mid-hand, right after the first deal frame, so it is queued rather than
            // applied at once.
            var frames = Enter(Cash).Concat(Play(true, true).Take(1)).Concat(new[] { sitDownWithoutUser }).Concat(Play(true, true).Skip(1));
            // Both hands still come out, so the failed change neither loses the first hand nor
            // blocks the second.
            Assert.Equal(2, Convert(Converter(), frames.Concat(Play(true, true))).Count);
        }

        [Fact]
        public void HandWithoutWinnerIsDroppedWhenItIsClosed()
        {
            var converter = Converter();
            // A stand-up with an empty body closes the hand. With no winner, that hand is dropped.
            Assert.Empty(Convert(converter, Enter(Cash).Concat(Play(true, false)).Concat(new[] { Frames.Frame(PackageType.StandUpRSP, null) })));
            // The same converter still turns out the next complete hand.
            Assert.Single(Convert(converter, Play(true, true)));
        }

        [Fact]
        public void RecordsOfOneHandAreMergedAndTheHeroSeatRotatedBeforeImport()
        {
            var importer = UseImporter();
            var shown = Assert.Single(Convert(Converter(), Enter(Cash).Concat(Play(true, true))));
            var unshown = Assert.Single(Convert(Converter(), Enter(Cash).Concat(Play(false, true))));
            var recorder = new Recorder();
            var batches = new ConcurrentDictionary<long, List<HandContext>>();
            // These are two records of the same hand, one without the showdown. The one without it
            // is added first.
            recorder.Add(unshown, batches);
            recorder.Add(shown, batches);
            Assert.Empty(importer.Hands);
            // Import runs on another thread, and batches is emptied once both records have been
            // handled.
            Assert.True(SpinWait.SpinUntil(() => importer.Hands.Count == 2 && batches.IsEmpty, 5000));
            foreach (var hand in importer.Hands.Select(h => h.GetHandHistory()))
            {
                // Seats 1, 3 and 5 become 3, 5 and 1, putting the hero at seat 3. The shown cards
                // come from the shown record.
                Assert.Equal("1001/3/AsKd 1002/5/QhQc 1003/1/", Join(hand.Players, p => $"{p.PlayerName}/{p.SeatNumber}/{p.HoleCards?.ToString("", null)}"));
                // The button moves with the same rotation, from seat 5 to seat 1.
                Assert.Equal(1, hand.DealerButtonPosition);
            }
        }

        [Fact]
        public void HandPastLicenceLimitsIsNotImportedAndItsMessageIsPosted()
        {
            var importer = UseImporter();
            var service = (HandCaptureService)ServiceLocator.Current.GetInstance<ICaptureHandler>();
            var stopped = new ManualResetEventSlim();
            service.AddStoppedHandler((s, e) => stopped.Set());
            // The packet is saved before Start, so it is already waiting when the worker begins.
            service.Save(Frames.Packet(Enter(Cash).Concat(Play(true, true)).ToArray()));
            service.Start();
            Assert.True(SpinWait.SpinUntil(() => !importer.Keys.IsEmpty, 5000));
            Thread.Sleep(2500); // a hand let through would be imported within 2 seconds
            service.Stop();
            Assert.True(stopped.Wait(5000));
            // Exactly one message key is posted, and no hand reaches the importer.
            Assert.Equal(new[] { Localization.StringTable.Get(40008) }, importer.Keys);
            Assert.Empty(importer.Hands);
        }

        private static HandConverterBase Converter() => ServiceLocator.Current.GetInstance<HandConverterBase>();

        private static List<HandHistory> Convert(HandConverterBase converter, IEnumerable<byte[]> frames)
        {
            var finder = ServiceLocator.Current.GetInstance<IRecordFinder<PackageEnvelope>>();
            // Record finding must succeed, or there is nothing to convert.
            Assert.True(finder.FindRecords(Frames.Packet(frames.ToArray()), out var records));
            var hands = new List<HandHistory>();
            foreach (var record in records)
            {
                if (converter.TryGetHandHistory(record, IntPtr.Zero, out var hand))
                {
                    hands.Add(hand);
                }
            }

            return hands;
        }

        private static string Join<T>(IEnumerable<T> items, Func<T, FormattableString> text)
            => string.Join(" ", items.Select(x => FormattableString.Invariant(text(x))));

        /// <summary>Hero 1001 at seat 0, 1002 at seat 2 and 1003 at seat 4 of a 6-max room, blind 1.00, then the first deal.</summary>
        private static IEnumerable<byte[]> Enter(PotType type)
        {
            // User ids are 1001 + s / 2, so seats 0, 2 and 4 hold users 1001, 1002 and 1003.
            var seats = new[] { 0, 2, 4 }.Select(s => new SeatInfo { SeatId = s, User = new UserBrief { UserId = 1001 + s / 2, Name = "P" + s } }).ToArray();
            var room = new EnterRoomResponse { RoomPotType = type, RoomInfo = new RoomInfo { RoomId = 4242, Seats = seats } };
            if (type == Cash)
            {
                // A blind of 100 hundredths gives the big blind of 1.00 asserted above.
                room.CashConfig = new CashRoomConfig { Blind = 100, MaxSeats = 6, DefaultName = "NL" };
            }
            else
            {
                room.TournamentConfig = new TournamentRoomConfig { Blind = 100, MaxSeats = 6, DefaultName = "T", TournamentId = "t1" };
                room.TournamentInfo = new TournamentInfo { BuyIn = 1000, Bounty = 200 };
            }

            // The hero's user info comes before the room, so 1001 is known as the hero when the
            // room is entered.
            yield return Frames.Frame(PackageType.SelUserInfoRSP, new SelUserInfoResponse { User = seats[0].User });
            yield return Frames.Frame(PackageType.EnterRoomRSP, room);
        }

        private static byte[] Deal() => Frames.Frame(PackageType.DealerInfoRSP, new DealerInfoResponse
        {
            HandCode = "20240305-a-7-b", DealerSeat = 4, SmallBlindSeat = 0, BigBlindSeat = 2,
            SeatStacks = new[] { new SeatStack { SeatId = 0, Stack = 5000 }, new SeatStack { SeatId = 2, Stack = 2000 }, new SeatStack { SeatId = 4, Stack = 1000 } }
        });

        /// <summary>A hand dealt to showdown: seat 2 calls the river all-in with 13.00 of 15.00 and wins 39.00 of 40.00.</summary>
        private static IEnumerable<byte[]> Play(bool show, bool winner)
        {
            yield return Deal();
            yield return Act(0, SourceActionType.SmallBlind, 50);
            yield return Act(2, SourceActionType.BigBlind, 100);
            yield return Frames.Frame(PackageType.HandCardRSP, new HandCardResponse { Card1 = 0x40E, Card2 = 0x10D });
            yield return Act(4, SourceActionType.Fold, 0);
            yield return Act(0, SourceActionType.Raise, 250);
            yield return Act(2, SourceActionType.Call, 200);
            yield return Board(RoundStreet.Flop, 0x202, 0x307, 0x409);
            yield return Act(2, SourceActionType.Check, 0);
            yield return Act(0, SourceActionType.Bet, 400);
            yield return Act(2, SourceActionType.Call, 400);
            yield return Board(RoundStreet.Turn, 0x10B);
            yield return Act(2, SourceActionType.Check, 0);
            yield return Act(0, SourceActionType.Check, 0);
            yield return Board(RoundStreet.River, 0x203);
            yield return Act(2, SourceActionType.Check, 0);
            yield return Act(0, SourceActionType.Bet, 1500);
            // A remaining stack of 0 is what turns this call into ALL_IN/13. Every other action
            // keeps the default of 1.
            yield return Act(2, SourceActionType.Call, 1300, 0);
            if (show)
            {
                yield return Frames.Frame(PackageType.ShowHandRSP, new ShowHandResponse
                {
                    Hands = new[] { new ShowMyCardBroadcast { SeatId = 0, Card1 = 0x40E, Card2 = 0x10D }, new ShowMyCardBroadcast { SeatId = 2, Card1 = 0x30C, Card2 = 0x20C } }
                });
            }

            if (winner)
            {
                // An amount of 3900 hundredths becomes WINS/39.
                yield return Frames.Frame(PackageType.WinnerRSP, new SnapshotBundle { Records = new[] { new SnapshotRecord { Seat = 2, Amount = 3900 } } });
            }
        }

        private static byte[] Act(int seat, SourceActionType type, long amount, long remaining = 1)
            => Frames.Frame(PackageType.ActionBRC, new ActionBroadcast { SeatId = seat, ActionType = type, Amount = amount, RemainingStack = remaining });

        private static byte[] Board(RoundStreet round, params int[] cards)
            => Frames.Frame(PackageType.RoundStartBRC, new RoundStartBroadcast { Round = round, Cards = cards });

        /// <summary>Registers a recording importer under the name of the database and format the settings choose.</summary>
        private Importer UseImporter()
        {
            var importer = new Importer();
            // The name must agree with the database and format saved on the next line, or the
            // importer would not be the one resolved.
            fixture.Container.RegisterInstance<IHandHistoryImporter>(Exporting.ExportNameFormatter.FormatFileName(DatabaseType.PT3, OutputFormat.AsianPokerClubs), importer);
            ServiceLocator.Current.GetInstance<ISettingsStore>().SaveSettings(new SettingsModel { Database = DatabaseType.PT3, OutputFormat = OutputFormat.AsianPokerClubs });
            return importer;
        }

        private sealed class Recorder : HandCaptureService
        {
            public Recorder()
            {
                // The recorder is never started, so it sets up the token source and storage that
                // Enqueue uses by itself.
                cancellationSource = new CancellationTokenSource();
                ConfigureStorage();
            }

            public void Add(HandHistory hand, ConcurrentDictionary<long, List<HandContext>> batches)
            {
                var context = new HandContext();
                context.SetHandHistory(hand);
                Enqueue(context, batches);
            }
        }

        private sealed class Importer : IHandHistoryImporter
        {
            public ConcurrentQueue<HandContext> Hands { get; } = new ConcurrentQueue<HandContext>();

            public ConcurrentQueue<string> Keys { get; } = new ConcurrentQueue<string>();

            public void SetBusy(bool value)
            {
            }

            public void Import(HandContext handHistoryData) => Hands.Enqueue(handHistoryData);

            public void ReleaseWindows(IntPtr[] windowHandles)
            {
            }

            public void PostText(string text, IntPtr windowHandle)
            {
            }

            public void PostKey(string resourceKey, IntPtr windowHandle) => Keys.Enqueue(resourceKey);

            public void Cancel()
            {
            }
        }
    }
}
