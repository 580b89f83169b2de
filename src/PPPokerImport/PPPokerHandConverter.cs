/*
 * Turns a stream of decoded client packages into hand histories, keeping one TableState per player
 * key in the tables dictionary. TryGetHandHistory is the entry point: it updates table and hero
 * data from room and seat messages and buffers the packages of the current hand. When a hand
 * boundary package arrives, it calls BuildHandHistory, which replays the buffered packages through
 * the Parse methods into a HandHistory. Seat, blind and table-change messages are queued as
 * pending actions and applied only at a hand boundary or a deal, so the seat map used while a hand
 * is replayed is the one from its deal. FinalizeHandHistory then derives bets, pots and rake and
 * scales the stored amounts down by 100.
 */
using ActionMessages;
using BlindStatusMessages;
using CardModels;
using ChangeTableMessages;
using DealerInfoMessages;
using EnterRoomMessages;
using GameCodeExtensions;
using GameCodes;
using HandCardMessages;
using HandHistories.Objects.Actions;
using HandHistories.Objects.Cards;
using HandHistories.Objects.GameDescription;
using HandHistories.Objects.Hand;
using HandHistories.Objects.Players;
using HandHistories.Parser.Utils;
using KeyModels;
using Microsoft.Practices.ServiceLocation;
using PotTypes;
using PPPokerBase;
using AlraNor.Common.Exceptions;
using AlraNor.Common.Extensions;
using AlraNor.Common.Linq;
using AlraNor.Common.Log;
using AlraNor.Common.Resources;
using AlraNor.Entities;
using AlraNor.Importers.PPPoker.Model;
using ProtoHandWrapping;
using RoomModels;
using RoundModels;
using RoundOverMessages;
using RoundStartMessages;
using SearchModels;
using SettingsServices;
using ShowHandMessages;
using ShowMyCardMessages;
using SitDownBroadcastMessages;
using SitDownResponseMessages;
using SngOverMessages;
using Snapshots;
using SourceActions;
using StandUpMessages;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using TableStates;
using TableUsers;
using UserInfoMessages;
using UserMarksRequestMessages;
using UserMarksResponseMessages;
using UserModels;

namespace PPPokerImport
{
	/// <summary>
	/// Keeps mutable per-table state between calls, so one instance must see all packages of a
	/// table in arrival order; the tables dictionary is read and written without any locking.
	/// </summary>
	internal class PPPokerHandConverter : HandConverterBase
	{
		/// <summary>
		/// Forced bets; ParseActionBroadcast records these on the preflop street whatever the
		/// current board, and never turns them into all-in actions.
		/// </summary>
		private static readonly Dictionary<SourceActionType, HandActionType> blindActionsMap = new Dictionary<SourceActionType, HandActionType>
		{
			{ SourceActionType.Ante, HandActionType.ANTE },
			{ SourceActionType.Post, HandActionType.POSTS },
			{ SourceActionType.SmallBlind, HandActionType.SMALL_BLIND },
			{ SourceActionType.BigBlind, HandActionType.BIG_BLIND },
			{ SourceActionType.Straddle, HandActionType.STRADDLE }
		};

		/// <summary>
		/// Voluntary actions; timeout folds, auto-checks and re-raises collapse into the plain
		/// FOLD, CHECK and RAISE types. Source types in neither map add no action in
		/// ParseActionBroadcast.
		/// </summary>
		private static readonly Dictionary<SourceActionType, HandActionType> actionsMap = new Dictionary<SourceActionType, HandActionType>
		{
			{ SourceActionType.Fold, HandActionType.FOLD },
			{ SourceActionType.TimeoutFold, HandActionType.FOLD },
			{ SourceActionType.Check, HandActionType.CHECK },
			{ SourceActionType.AutoCheck, HandActionType.CHECK },
			{ SourceActionType.Call, HandActionType.CALL },
			{ SourceActionType.Bet, HandActionType.BET },
			{ SourceActionType.Raise, HandActionType.RAISE },
			{ SourceActionType.ReRaise, HandActionType.RAISE }
		};

		/// <summary>
		/// Action types that become an AllInAction when the broadcast reports a remaining stack of
		/// 0; a fold or check with an empty stack stays a plain action.
		/// </summary>
		private static readonly HashSet<HandActionType> allInActionTypes = new HashSet<HandActionType>()
		{
			HandActionType.CALL,
			HandActionType.BET,
			HandActionType.RAISE
		};

		/// <summary>
		/// Pot types for which SelectRoomConfig tries the tournament config before the cash config.
		/// </summary>
		private static readonly HashSet<PotType> tournamentPotTypes = new HashSet<PotType>()
		{
			PotType.Sng,
			PotType.Mtt
		};

		/// <summary>
		/// These trigger a build attempt for a started hand even without the usual boundary
		/// package; BuildHandHistory still returns null unless a WinnerRSP was buffered.
		/// </summary>
		private static readonly HashSet<PackageType> handFlushPackages = new HashSet<PackageType>()
		{
			PackageType.ExitGameRSP,
			PackageType.StandUpRSP,
			PackageType.DisconnectBRC
		};

		/// <summary>
		/// One state per PlayerKey derived from each package; entries are created on first sight
		/// and removed on LeaveRoomRSP.
		/// </summary>
		private readonly Dictionary<PlayerKey, TableState> tables;

		/// <summary>
		/// Shared by FromUnixTime and ToUnixTime; the Utc kind keeps converted times in UTC.
		/// </summary>
		private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// Remaps the zero-based suit index decoded in ConvertCard: indices 0 and 1 swap, 2 and 3
		/// stay. A suit outside 0..3 is not a key, so the lookup throws KeyNotFoundException.
		/// </summary>
		private static readonly ReadOnlyDictionary<int, int> SuitsMap = new ReadOnlyDictionary<int, int>(new Dictionary<int, int>
		{
			[0] = 1,
			[1] = 0,
			[2] = 2,
			[3] = 3
		});

		public PPPokerHandConverter()
		{
			tables = new Dictionary<PlayerKey, TableState>();
		}

		/// <summary>
		/// Feeds one package into its table's state and returns true only when that package closed
		/// a hand that BuildHandHistory could build. Packages fall into three groups: hero identity
		/// messages apply at once, seat and blind messages are queued as pending actions, and
		/// everything else is buffered in the table's package list. Any exception is logged and
		/// swallowed here.
		/// </summary>
		public bool TryGetHandHistory(PackageEnvelope package,
			IntPtr handle,
			out HandHistory handHistory)
		{
			handHistory = null;
			if (package == null) return false;
			var playerKey = PlayerKey.FromRecord(package);
			// A new PlayerKey gets a fresh TableState; later packages with the same key reuse it,
			// so its client id, handle and connection id stay those of the first package.
			if (!tables.TryGetValue(playerKey, out TableState table))
			{
				table = new TableState();
				table.SetClientId(package.ClientId);
				table.SetHandle(handle);
				table.SetConnectionId(package.ConnectionId);
				tables[playerKey] = table;
			}
			try
			{
				// Entering a room resets the table and is never buffered or treated as a hand
				// boundary, so the call reports no hand.
				if (package.PackageType == PackageType.EnterRoomRSP)
				{
					ParsePackage<EnterRoomResponse>(package, m => ParseEnterRoomResponse(m, table));
					return false;
				}
				// These only set hero id or name, so they take effect at once, even in the middle
				// of a hand.
				if (package.PackageType == PackageType.GetUserMarksREQ) ParsePackage<GetUserMarksRequest>(package,
					m => ParseGetUserMarksRequest(m, table));
				else if (package.PackageType == PackageType.GetUserMarksRSP) ParsePackage<GetUserMarksResponse>(package,
					m => ParseGetUserMarksResponse(m, table));
				else if (package.PackageType == PackageType.SelUserInfoRSP) ParsePackage<SelUserInfoResponse>(package,
					m => ParseSelUserInfoResponse(m, table));
				// Seat, blind and table-change messages are deferred, since applying them now
				// would change the seat map and blinds under the hand being buffered. They run
				// when a hand is flushed or when the next DealerInfoRSP arrives.
				if (package.PackageType == PackageType.SitDownRSP) table.GetPendingActions()
					.Add(() => ParsePackage<SitDownResponse>(package, m => ParseSitDownResponse(m, table)));
				else if (package.PackageType == PackageType.BlindStatusBRC) table.GetPendingActions()
					.Add(() => ParsePackage<BlindStatusBroadcast>(package, m => ParseBlindStatusBroadcast(m, table)));
				else if (package.PackageType == PackageType.SitDownBRC) table.GetPendingActions()
					.Add(() => ParsePackage<SitDownBroadcast>(package, m => ParseSitDownBroadcast(m, table)));
				else if (package.PackageType == PackageType.StandUpBRC) table.GetPendingActions()
					.Add(() => ParsePackage<StandUpBroadcast>(package, m => ParseStandUpBroadcast(m, table)));
				else if (package.PackageType == PackageType.ChangeTableRSP) table.GetPendingActions()
					.Add(() => ParsePackage<ChangeTableResponse>(package, m => ParseChangeTableResponse(m, table)));
				// Cash tables buffer the package before the boundary check, so the WinnerRSP that
				// ends a cash hand is part of that hand.
				if (!table.IsTournament()) table.GetPackages()
					.Add(package);
				// Boundaries: a WinnerRSP ends a cash hand; for tournaments the next DealerInfoRSP
				// ends the previous one, and on the first deal nothing is buffered yet, so no hand
				// results; and a started hand on any table ends on leaving, standing up or
				// disconnecting.
				if (!table.IsTournament() && package.PackageType == PackageType.WinnerRSP ||
					table.IsTournament() && package.PackageType == PackageType.DealerInfoRSP ||
					table.IsHandStarted() && handFlushPackages.Contains(package.PackageType))
				{
					// The hand is built before the pending actions run, so it sees the seat users
					// as they were during the hand.
					handHistory = BuildHandHistory(table);
					try
					{
						// The finally empties the queue even when an action throws, so a bad
						// deferred message is not replayed at the next boundary; the exception
						// still reaches the outer catch.
						table.GetPendingActions()
							.ForEach(action => action());
					}
					finally
					{
						table.GetPendingActions()
							.Clear();
					}
					// Cleared so a later flush package does not trigger another build until the
					// next DealerInfoRSP starts a hand.
					table.SetHandStarted(false);
				}
				// Only the dictionary entry is dropped; the local table is still used for the rest
				// of this call.
				if (package.PackageType == PackageType.LeaveRoomRSP) tables.Remove(playerKey);
				// Tournament tables buffer after the boundary check, so the DealerInfoRSP that
				// ended the previous hand becomes the first package of the new one.
				if (table.IsTournament()) table.GetPackages()
					.Add(package);
				// A deal applies the seat and blind changes queued between hands;
				// ParseDealerInfoResponse runs later in BuildHandHistory and so sees those seats
				// and blinds.
				if (package.PackageType == PackageType.DealerInfoRSP)
				{
					try
					{
						table.GetPendingActions()
							.ForEach(action => action());
					}
					finally
					{
						table.GetPendingActions()
							.Clear();
					}
					table.SetHandStarted(true);
				}
				return handHistory != null;
			}
			catch (Exception ex)
			{
				LogProvider.Log.Error(this, $"error handling package, orderID:{table.GetOrderId()}, serverId:{table.GetHandle()}, tableId:{table.GetTableId()}", ex);
				// A hand built before the failure is still handed on.
				return handHistory != null;
			}
		}

		/// <summary>
		/// True when a state exists for the package's player key and its room id is non-zero; the
		/// room id is set by ParseEnterRoomResponse for supported rooms.
		/// </summary>
		public bool IsTableActive(PackageEnvelope package)
		{
			var playerKey = PlayerKey.FromRecord(package);
			return tables.TryGetValue(playerKey, out TableState table) && table.GetRoomId() != 0;
		}

		/// <summary>
		/// Decides visibility among tables sharing a window handle. With fewer than two such tables
		/// the package is visible; otherwise it is visible only when the table with its room id is
		/// primary, or when none of them is primary. Example: rooms 5 and 8 on one handle, with
		/// only room 5 primary: a package for room 8 returns false.
		/// </summary>
		public bool IsTableVisible(PackageEnvelope package)
		{
			var handleTables = tables.Values.Where(x => x.GetHandle().ToInt32() == package.Handle).ToArray();
			if (handleTables.Length < 2) return true;
			var hasPrimary = false;
			foreach (var table in handleTables)
			{
				if (table.IsPrimary()) hasPrimary = true;
				if (table.GetRoomId() == package.RoomId && table.IsPrimary()) return true;
			}
			return !hasPrimary;
		}

		/// <summary>
		/// A buffered hand counts as complete only when it holds both a DealerInfoRSP and a
		/// WinnerRSP. The DealerInfoRSP body is deserialized first, so one that fails to decode
		/// throws instead of returning false.
		/// </summary>
		private bool IsHandComplete(TableState table)
		{
			var dealerInfoPackage = table.GetPackages()
				.FirstOrDefault(x => x.PackageType == PackageType.DealerInfoRSP);
			if (dealerInfoPackage == null)
			{
				LogProvider.Log.Warn(this, $"error getting gamblerInfo from package, serverId:{table.GetHandle()}, tableId:{table.GetTableId()}");
				return false;
			}
			var hasWinner = false;
			ParsePackage<DealerInfoResponse>(dealerInfoPackage, x =>
			{
				hasWinner = table.GetPackages()
					.Any(s => s.PackageType == PackageType.WinnerRSP);
				if (!hasWinner) LogProvider.Log.Warn(this, $"war all != wineRSP package, seat:{x.HandCode}, serverId:{table.GetHandle()}, tableId:{table.GetTableId()}");
			});
			return hasWinner;
		}

		/// <summary>
		/// Replays the buffered packages in arrival order into a new HandHistory, starting at the
		/// first DealerInfoRSP; packages before it are skipped. Returns null for an incomplete hand
		/// or on any exception, which is logged. The finally always empties the package buffer and
		/// stand-up seats, so an incomplete or failed hand is dropped rather than merged into the
		/// next.
		/// </summary>
		private HandHistory BuildHandHistory(TableState table)
		{
			HandHistory handHistory = null;
			try
			{
				if (!IsHandComplete(table)) return handHistory;
				var dealerFound = false;
				// Only logs; the hand is built whatever the order.
				CheckPackageOrder(table.GetPackages(), table);
				foreach (var package in table.GetPackages())
				{
					if (package.PackageType == PackageType.DealerInfoRSP)
					{
						// The hand time is the deal package's timestamp, converted to UTC.
						handHistory = new HandHistory() {DateOfHandUtc = package.Timestamp.ToUniversalTime()};
						ParsePackage<DealerInfoResponse>(package,
							m => ParseDealerInfoResponse(m, table, handHistory));
						dealerFound = true;
						continue;
					}
					if (!dealerFound) continue;
					switch (package.PackageType)
					{
						case PackageType.RoundStartBRC:
							ParsePackage<RoundStartBroadcast>(package,
								m => ParseRoundStartBroadcast(m, table, handHistory));
							break;
						case PackageType.RoundOverBRC:
							ParsePackage<RoundOverBroadcast>(package,
								m => ParseRoundOverBroadcast(m, table, handHistory));
							break;
						case PackageType.ActionBRC:
							ParsePackage<ActionBroadcast>(package,
								m => ParseActionBroadcast(m, table, handHistory));
							break;
						case PackageType.StandUpBRC:
							ParsePackage<StandUpBroadcast>(package,
								m => ParseStandUpInHand(m, table, handHistory));
							// A stand-up only marks the seat here; the fold is added later by
							// ParseRoundOverBroadcast or ParseActionBroadcast once the seat's
							// place in the action order is known.
							continue;
						case PackageType.HandCardRSP:
							ParsePackage<HandCardResponse>(package,
								m => ParseHandCardResponse(m, table, handHistory));
							break;
						case PackageType.ShowHandRSP:
							ParsePackage<ShowHandResponse>(package,
								m => ParseShowHandResponse(m, table, handHistory));
							break;
						case PackageType.WinnerRSP:
							ParsePackage<SnapshotBundle>(package,
								m => ParseWinnerResponse(m, table, handHistory));
							break;
						case PackageType.ShowMyCardBRC:
							ParsePackage<ShowMyCardBroadcast>(package,
								m => ParseShowMyCardBroadcast(m, table, handHistory));
							break;
						case PackageType.UserSngOverRSP:
							ParsePackage<UserSngOverResponse>(package,
								m => ParseUserSngOverResponse(m, table, handHistory));
							break;
						case PackageType.RunItMultiTimesResultBRC:
							ParsePackage<ProtoHandContainer>(package,
								m => ParseMultipleRuns(m, table, handHistory));
							break;
						default:
							continue;
					}
				}
				// Runs only after every package is replayed, since bet, pot and rake totals need
				// the complete action list.
				FinalizeHandHistory(handHistory, table);
				return handHistory;
			}
			catch (Exception ex)
			{
				LogProvider.Log.Error(this, $"error getting handHistory, id:{handHistory?.HandId ?? 0L}, gameType:{handHistory?.GameDescription.Identifier ?? 0L}, serverId:{table.GetHandle()}, tableId:{table.GetTableId()}", ex);
				return null;
			}
			finally
			{
				table.GetStandUpSeats()
					.Clear();
				table.GetPackages()
					.Clear();
			}
		}

		/// <summary>
		/// Splits the extra board cards of a run-it-multiple-times result into one full board per
		/// run, each starting with the community cards already dealt. Example: with a three-card
		/// flop, 5 − 3 = 2 cards are missing; a four-card result gives 4 / 2 = 2 runs, the flop
		/// plus cards 0 and 1 and the flop plus cards 2 and 3. A complete board, or a length not
		/// divisible by the missing count, only logs a warning.
		/// </summary>
		private void ParseMultipleRuns(ProtoHandContainer container,
			TableState table,
			HandHistory handHistory)
		{
			if (container.History == null || container.History.CommunityCards == null) return;
			var missingCards = 5 - handHistory.CommunityCards.Count;
			if (missingCards <= 0 || container.History.CommunityCards.Length % missingCards != 0)
			{
				LogProvider.Log.Warn(this, $"invalid byCommunityCards length, {handHistory.CommunityCards.Street}:{missingCards}, {container.History.CommunityCards.Length}");
				return;
			}
			var runs = new List<BoardCards>();
			for (var run = 0; run < container.History.CommunityCards.Length / missingCards; run++)
			{
				var board = BoardCards.FromCards(handHistory.CommunityCards.ToArray());
				for (var card = 0; card < missingCards; card++) board.Add(ConvertCard(container.History.CommunityCards[run * missingCards + card]));
				runs.Add(board);
			}
			handHistory.CommunityCardsMultipleRun = runs.ToArray();
		}

		/// <summary>
		/// Warns when the HandCardRSP or the first RoundOverBRC comes before the DealerInfoRSP in
		/// the buffer; if any of the three packages is absent it checks nothing.
		/// </summary>
		private void CheckPackageOrder(List<PackageEnvelope> packages, TableState table)
		{
			var dealerInfoPackage = packages.FirstOrDefault(x => x.PackageType == PackageType.DealerInfoRSP);
			if (dealerInfoPackage == null) return;
			var dealerInfoIndex = packages.IndexOf(dealerInfoPackage);
			var roundOverPackage = packages.FirstOrDefault(x => x.PackageType == PackageType.RoundOverBRC);
			if (roundOverPackage == null) return;
			var roundOverIndex = packages.IndexOf(roundOverPackage);
			var handCardPackage = packages.FirstOrDefault(x => x.PackageType == PackageType.HandCardRSP);
			if (handCardPackage == null) return;
			if (packages.IndexOf(handCardPackage) < dealerInfoIndex || roundOverIndex < dealerInfoIndex) LogProvider.Log.Warn($"wrong package order, tableId:{table.GetRoomId()}, orderId:{table.GetOrderId()}, serverId:{table.GetTableId()}, tableId:{table.GetHandle()}");
		}

		/// <summary>
		/// Completes a built hand. The HandHistoryUtils passes run on the raw integer amounts
		/// first, and only then is each amount divided by 100; a stored bet of 250 becomes 2.5.
		/// Rake is calculated after the pot is scaled, and only for cash games. When the settings
		/// ask for player ids and the prefix is non-empty, it is put before every action and player
		/// name, so the two keep matching.
		/// </summary>
		private void FinalizeHandHistory(HandHistory handHistory,
			TableState table)
		{
			if (handHistory == null) return;
			HandHistoryUtils.UpdateAllInActions(handHistory);
			HandHistoryUtils.CalculateBets(handHistory);
			HandHistoryUtils.CalculateUncalledBets(handHistory, false);
			HandHistoryUtils.CalculateTotalPot(handHistory);
			HandHistoryUtils.RemoveSittingOutPlayers(handHistory);
			if (handHistory.GameDescription.IsTournament)
			{
				// Tournament money fields get the same scaling, including Winning as set by
				// ParseUserSngOverResponse.
				handHistory.GameDescription.Tournament.BuyIn.PrizePoolValue /= new decimal(100);
				handHistory.GameDescription.Tournament.BuyIn.KnockoutValue /= new decimal(100);
				handHistory.GameDescription.Tournament.BuyIn.Rake /= new decimal(100);
				handHistory.GameDescription.Tournament.Addon /= new decimal(100);
				handHistory.GameDescription.Tournament.Rebuy /= new decimal(100);
				handHistory.GameDescription.Tournament.Winning /= new decimal(100);
				handHistory.GameDescription.Tournament.Bounty /= new decimal(100);
				handHistory.GameDescription.Tournament.TotalPrize /= new decimal(100);
			}
			// Settings are fetched from the store on every call, so each hand uses the prefix
			// setting current at its finalization.
			var settingsStore = ServiceLocator.Current.GetInstance<ISettingsStore>();
			var settings = settingsStore.GetSettings();
			var usePlayerIdPrefix = settings.UsePlayerId && !string.IsNullOrEmpty(settings.PlayerIdPrefix);
			handHistory.HandActions.ForEach(action =>
			{
				action.Amount /= new decimal(100);
				if (usePlayerIdPrefix) action.PlayerName = settings.PlayerIdPrefix + action.PlayerName;
			});
			handHistory.GameDescription.Limit.SmallBlind /= new decimal(100);
			handHistory.GameDescription.Limit.BigBlind /= new decimal(100);
			handHistory.GameDescription.Limit.Ante /= new decimal(100);
			handHistory.Players.ForEach(player =>
			{
				player.Bet /= new decimal(100);
				player.StartingStack /= new decimal(100);
				player.Win /= new decimal(100);
				if (usePlayerIdPrefix)
				{
					// HeroName is built before the player's own name is prefixed, so each name
					// gets the prefix exactly once.
					if (handHistory.Hero != null && ReferenceEquals(handHistory.Hero, player)) handHistory.HeroName = settings.PlayerIdPrefix + player.PlayerName;
					player.PlayerName = settings.PlayerIdPrefix + player.PlayerName;
				}
			});
			handHistory.TotalPot /= new decimal(100);
			if (!handHistory.GameDescription.IsTournament) HandHistoryUtils.CalculateRake(handHistory);
			// When no seated player matched the hero but a hero id is known, a Player holding only
			// a name and nick is set as Hero; it is not added to Players.
			if (handHistory.Hero == null && table.GetHeroId() != 0L)
			{
				var heroName = usePlayerIdPrefix ? string.Format("{0}{1}", settings.PlayerIdPrefix, table.GetHeroId()) : table.GetHeroId().ToString();
				handHistory.Hero = new Player() {PlayerName = heroName, PlayerNick = table.GetHeroName()};
			}
			// If the first run's board differs in size from the main board, that run becomes the
			// main board and the others stay as extra runs. Example: a 3-card main board with two
			// 5-card runs: run 1 replaces the board and only run 2 remains.
			if (handHistory.CommunityCardsMultipleRun != null && handHistory.CommunityCardsMultipleRun.Length != 0 && handHistory.CommunityCardsMultipleRun[0].Count != handHistory.CommunityCards.Count)
			{
				handHistory.CommunityCards = handHistory.CommunityCardsMultipleRun[0];
				handHistory.CommunityCardsMultipleRun = handHistory.CommunityCardsMultipleRun.Skip(1)
					.ToArray();
			}
		}

		/// <summary>
		/// Throws PCCInternalException naming the package type when the body does not deserialize
		/// as T.
		/// </summary>
		private T DeserializePackage<T>(PackageEnvelope package)
		{
			T message;
			if (!SerializationHelper.TryDeserialize<T>(package.Body, out message)) throw new PCCInternalException(new NonLocalizableString($"serialize package {package.PackageType} failed"));
			return message;
		}

		/// <summary>
		/// Deserialization comes first, so a bad body throws even when handler is null.
		/// </summary>
		private void ParsePackage<T>(PackageEnvelope package,
			Action<T> handler)
		{
			var message = DeserializePackage<T>(package);
			handler?.Invoke(message);
		}

		/// <summary>
		/// Builds a numeric hand id from a hand code of exactly four dash-separated parts: the
		/// seconds from a fixed base time to the day in part 0 fill the high digits, a hash of
		/// parts 1 and 3 fills the low eight digits, and part 2 is added as a number. Example: a
		/// day whose midnight is 16 hours after the base gives 57,600 × 100,000,000 =
		/// 5,760,000,000,000, plus the hash remainder and the number. A malformed part returns
		/// false with handId 0.
		/// </summary>
		private bool TryBuildHandId(string handCode,
			TableState table,
			out long handId)
		{
			var baseDate = new DateTime(2018, 1, 1) + TimeSpan.FromHours(8.0);
			handId = 0L;
			if (string.IsNullOrWhiteSpace(handCode)) return false;
			var parts = handCode.Split('-');
			if (parts.Length != 4) return false;
			DateTime date;
			// Part 0 must be exactly eight digits in yyyyMMdd form; the parsed value is that day's
			// midnight, and the subtraction compares clock times without regard to DateTimeKind.
			if (!DateTime.TryParseExact(parts[0], "yyyyMMdd", null, DateTimeStyles.None, out date)) return false;
			var id = Convert.ToInt64((date - baseDate).TotalSeconds);
			id *= 100000000L;
			var hashSource = parts[1] + parts[3];
			// The first four bytes of the MD5 of the text give the same value in every run and on
			// every runtime; the remainder is in 0..99,999,999.
			id += BitConverter.ToUInt32(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(hashSource)), 0) % 100000000U;
			int number;
			if (!int.TryParse(parts[2], out number)) return false;
			handId = id + number;
			LogProvider.Log.Info($"handId:{handId} origin:{handCode}, serverId:{table.GetHandle()}, tableId:{table.GetTableId()}, order:{table.GetRoomId()}");
			return true;
		}

		/// <summary>
		/// Only the user id and name are copied into the TableUser.
		/// </summary>
		private TableUser CreateTableUser(UserBrief user)
		{
			var tableUser = new TableUser();
			tableUser.SetUserId(user.UserId);
			tableUser.Name = user.Name;
			return tableUser;
		}

		/// <summary>
		/// The user-info response replaces both hero id and hero name.
		/// </summary>
		private void ParseSelUserInfoResponse(SelUserInfoResponse response,
			TableState table)
		{
			table.SetHeroId(response.User.UserId);
			table.SetHeroName(response.User.Name);
		}

		/// <summary>
		/// Treats the value as whole seconds after the Unix epoch and returns a UTC time.
		/// </summary>
		private static DateTime FromUnixTime(long seconds)
		{
			return UnixEpoch.AddSeconds(seconds);
		}

		/// <summary>
		/// Convert.ToInt64 rounds any fractional second to the nearest whole second.
		/// </summary>
		private static long ToUnixTime(DateTime date)
		{
			return Convert.ToInt64((date - UnixEpoch).TotalSeconds);
		}

		/// <summary>
		/// Adds or replaces the user for every occupied seat in the room info; seats empty in it
		/// keep any earlier entry.
		/// </summary>
		private void UpdateSeatUsers(RoomInfo roomInfo,
			TableState table)
		{
			foreach (var seat in roomInfo.Seats.Where(s => s.User != null))
				table.GetSeatUsers()[seat.SeatId] = CreateTableUser(seat.User);
		}

		/// <summary>
		/// Prefers the tournament config for Sng and Mtt pot types and the cash config otherwise,
		/// falling back to the other when the preferred one is null. Returns the config paired with
		/// whether it was the tournament one, and throws when both are null.
		/// </summary>
		private Tuple<RoomConfigBase, bool> SelectRoomConfig(EnterRoomResponse response)
		{
			var configs = new List<Tuple<RoomConfigBase, bool>>();
			var tournamentConfig = Tuple.Create<RoomConfigBase, bool>(response.TournamentConfig, true);
			var cashConfig = Tuple.Create<RoomConfigBase, bool>(response.CashConfig, false);
			if (tournamentPotTypes.Contains(response.RoomPotType))
			{
				configs.Add(tournamentConfig);
				configs.Add(cashConfig);
			}
			else
			{
				configs.Add(cashConfig);
				configs.Add(tournamentConfig);
			}
			foreach (var config in configs)
			{
				if (config.Item1 != null) return config;
			}
			throw new PCCInternalException(new NonLocalizableString("invalid RoundStartBRC"));
		}

		/// <summary>
		/// Rebuilds the table from a room-entry response. An unsupported pot type returns at once
		/// and leaves all earlier state, buffered packages included, in place. Otherwise every
		/// buffer is emptied, the hero seat is reset to -1, and game, blinds, ante, seat count and
		/// tournament data come from the selected config.
		/// </summary>
		private void ParseEnterRoomResponse(EnterRoomResponse response,
			TableState table)
		{
			if (response.RoomPotType == PotType.Unsupported) return;
			table.GetPackages()
				.Clear();
			table.GetSeatUsers()
				.Clear();
			table.GetPendingActions()
				.Clear();
			table.GetStandUpSeats()
				.Clear();
			var roomConfig = SelectRoomConfig(response);
			var config = roomConfig.Item1;
			var isTournament = roomConfig.Item2;
			table.SetGameCode(config.GetGameCode());
			table.SetRoomId(response.RoomInfo.RoomId);
			table.SetPotType(response.RoomPotType);
			// An empty custom name falls back to the default name.
			table.SetTableName(config.GetCustomName().Length > 0 ? config.GetCustomName() : config.GetDefaultName());
			table.Ante = config.Ante;
			table.SetBlindLevel(config.GetBlind());
			table.SetMaxSeats(config.GetMaxSeats());
			table.SetHeroSeat(-1);
			table.SetIsOmaha(config.IsOmaha());
			// Paused needs a cash config flagged paused and a room state with a non-zero status;
			// ParseDealerInfoResponse then skips deals whose dealer and blind seats are all 0.
			table.SetIsPaused(response.CashConfig != null && response.CashConfig.IsPaused && response.RoomState != null && response.RoomState.Status != 0);
			// With a hero id already known, the hero's name is refreshed from the room's user list
			// when the hero is in it.
			if (table.GetHeroId() > 0L)
			{
				var hero = response.RoomState?.Users?.FirstOrDefault(x => x.UserId == table.GetHeroId());
				if (hero != null) table.SetHeroName(hero.Name);
			}
			table.SetIsTournament(isTournament);
			if (isTournament)
			{
				var now = DateTime.UtcNow;
				// Mtt order ids use the tournament start time, so re-entering the same Mtt gives
				// the same key; other tournaments use the current Unix time, so each entry gets a
				// new key. Example: room 42 with start time 1000 gives order id 42-1000.
				var startTime = response.RoomPotType == PotType.Mtt ? response.TournamentInfo.StartTime : ToUnixTime(now);
				table.SetOrderId($"{table.GetRoomId()}-{startTime}");
				table.SetTournamentKey(table.GetOrderId() ?? "");
				table.SetTournamentId(response.TournamentConfig.TournamentId);
				table.SetBuyIn(response.TournamentInfo.BuyIn);
				table.SetBounty(response.TournamentInfo.Bounty);
				table.SetRebuy(response.TournamentInfo.Rebuy);
				table.SetTournamentName(response.TournamentConfig.TournamentName);
				table.SetStartDate(response.RoomPotType == PotType.Mtt ? FromUnixTime(response.TournamentInfo.StartTime) : now);
			}
			UpdateSeatUsers(response.RoomInfo, table);
			LogProvider.Log.Info(this, $"found dealer, type:{config.GetGameCode()}, serverId:{table.GetHandle()}, tableId:{table.GetTableId()}, order:{table.GetRoomId()}");
		}

		private void ParseGetUserMarksRequest(GetUserMarksRequest request,
			TableState table)
		{
			table.SetHeroId(request.UserId);
		}

		private void ParseGetUserMarksResponse(GetUserMarksResponse response,
			TableState table)
		{
			table.SetHeroId(response.UserId);
		}

		/// <summary>
		/// If the seat has no known user yet, the seat is remembered so ParseSitDownBroadcast can
		/// take the hero id when that seat's user arrives. Otherwise the hero id comes from the
		/// seat's user, and this table becomes primary unless some state in the same room already
		/// is, this table included.
		/// </summary>
		private void ParseSitDownResponse(SitDownResponse response,
			TableState table)
		{
			TableUser user;
			if (!table.GetSeatUsers()
				.TryGetValue(response.SeatId, out user))
			{
				table.SetHeroSeat(response.SeatId);
				return;
			}
			table.SetHeroId(user.GetUserId());
			if (!tables.Values.Any(x => x.GetRoomId() == table.GetRoomId() && x.IsPrimary())) table.SetIsPrimary(true);
		}

		/// <summary>
		/// Replaces the seat's user and, when it sits in the remembered hero seat, takes the hero
		/// id from it.
		/// </summary>
		private void ParseSitDownBroadcast(SitDownBroadcast broadcast,
			TableState table)
		{
			table.GetSeatUsers()[broadcast.SeatId] = CreateTableUser(broadcast.User);
			if (table.GetHeroSeat() == broadcast.SeatId) table.SetHeroId(table.GetSeatUsers()[broadcast.SeatId]
				.GetUserId());
		}

		/// <summary>
		/// Removing the hero's seat sets both hero id and hero seat to -1; other seats only lose
		/// their user.
		/// </summary>
		private void ParseStandUpBroadcast(StandUpBroadcast broadcast,
			TableState table)
		{
			table.GetSeatUsers()
				.Remove(broadcast.SeatId);
			if (table.GetHeroSeat() == broadcast.SeatId)
			{
				table.SetHeroId(-1L);
				table.SetHeroSeat(-1);
			}
		}

		/// <summary>
		/// Marks a zero-based seat as having stood up during the hand, unless the player at that
		/// seat already has a fold; the player's 1-based SeatNumber is matched against SeatId + 1.
		/// </summary>
		private void ParseStandUpInHand(StandUpBroadcast broadcast,
			TableState table,
			HandHistory handHistory)
		{
			if (!handHistory.HandActions.Any(action => action.HandActionType == HandActionType.FOLD &&
				handHistory.Players.Any(p => p.SeatNumber == broadcast.SeatId + 1 && p.PlayerName == action.PlayerName))) table.GetStandUpSeats()
				.Add(broadcast.SeatId);
		}

		/// <summary>
		/// Uses the reported dealer seat when it has a stack and a known user. Otherwise it takes
		/// the stacked seat before the small blind, or before the big blind, in ascending seat
		/// order, wrapping to the end. Example: stacked seats 0, 2, 5, 7 and small blind 0 give
		/// index −1, which wraps to 3, so seat 7. Throws when neither blind seat qualifies;
		/// duplicate seat ids make ToDictionary throw.
		/// </summary>
		private int GetDealerSeat(DealerInfoResponse response,
			TableState table)
		{
			var seatStacks = response.SeatStacks.ToDictionary(s => s.SeatId, s => s.Stack);
			if (seatStacks.ContainsKey(response.DealerSeat) && table.GetSeatUsers()
				.ContainsKey(response.DealerSeat)) return response.DealerSeat;
			var seats = seatStacks.OrderBy(p => p.Key)
				.Select(p => p.Key)
				.ToList();
			int index;
			if (seatStacks.ContainsKey(response.SmallBlindSeat) && table.GetSeatUsers()
				.ContainsKey(response.SmallBlindSeat)) index = seats.IndexOf(response.SmallBlindSeat) - 1;
			else if (seatStacks.ContainsKey(response.BigBlindSeat) && table.GetSeatUsers()
				.ContainsKey(response.BigBlindSeat)) index = seats.IndexOf(response.BigBlindSeat) - 1;
			else throw new PCCInternalException(new NonLocalizableString("specified dealer is not valid"));
			if (index < 0) index += seats.Count;
			return seats[index];
		}

		/// <summary>
		/// Fills the hand's id, game description, table name, players and button from the deal. A
		/// hand code that cannot become an id throws, and so does a stacked seat with no known
		/// user; either drops the whole hand. On a paused table, a deal with dealer, small blind
		/// and big blind seats all 0 returns after the id check, leaving the hand without id or
		/// game description.
		/// </summary>
		private void ParseDealerInfoResponse(DealerInfoResponse response,
			TableState table,
			HandHistory handHistory)
		{
			long handId;
			if (!TryBuildHandId(response.HandCode, table, out handId)) throw new PCCInternalException(new NonLocalizableString($"create handId failed:{response.HandCode}, serverId:{table.GetHandle()}, tableId:{table.GetTableId()}, order:{table.GetRoomId()}"));
			if (table.IsPaused() && response.DealerSeat == 0 && response.SmallBlindSeat == 0 && response.BigBlindSeat == 0) return;
			handHistory.HandId = handId;
			TournamentDescriptor tournament = null;
			TableTypeDescription tableType;
			GameType gameType;
			if (table.IsTournament())
			{
				// Rake is a tenth of the buy-in by integer division, or 0 on freerolls; the prize
				// pool is what remains after rake and bounty. Example: buy-in 1100 and bounty 200
				// give rake 110 and prize pool 790.
				var rake = table.IsFreeroll() ? 0L : table.GetBuyIn() / 10L;
				var prizePool = table.GetBuyIn() - rake - table.GetBounty();
				tournament = new TournamentDescriptor() {TournamentId = table.GetTournamentId(), TournamentName = table.GetTournamentName(), StartDate = table.GetStartDate(), BuyIn = Buyin.FromBuyinRake(prizePool, rake, Currency.All, table.GetBounty() > 0L, table.GetBounty()), Rebuy = table.GetRebuy(), Addon = table.GetAddon(), Speed = TournamentSpeed.Regular, TournamentsTags = table.GetPotType() == PotType.Sng ? TournamentsTags.STT : TournamentsTags.MTT};
			}
			// Short deck takes precedence over ante; otherwise any ante above 0 marks the table as
			// Cap.
			tableType = table.GetGameCode() == GameCode.ShortDeck ? TableTypeDescription.ShortDeck : table.Ante > 0m ? TableTypeDescription.Cap : TableTypeDescription.Regular;
			// Omaha splits by the five-card and hi-lo groups; non-Omaha short deck maps to
			// GameType.NoLimitHoldem6P, everything else to NoLimitHoldem.
			gameType = table.IsOmaha() ? (GameCodeGroups.IsFiveCardOmaha(table.GetGameCode()) ? (GameCodeGroups.IsHiLo(table.GetGameCode()) ? GameType.FiveCardPotLimitOmahaHiLo : GameType.FiveCardPotLimitOmaha) : (GameCodeGroups.IsHiLo(table.GetGameCode()) ? GameType.PotLimitOmahaHiLo : GameType.PotLimitOmaha)) : table.GetGameCode() == GameCode.ShortDeck ? GameType.NoLimitHoldem6P : GameType.NoLimitHoldem;
			handHistory.GameDescription = new GameDescriptor(EnumPokerSites.PPPoker, gameType, Limit.FromSmallBlindBigBlind(table.GetSmallBlind(), table.GetBigBlind(), Currency.All, table.Ante > 0m, table.Ante), TableType.FromTableTypeDescriptions(tableType), SeatType.FromMaxPlayers(table.GetMaxPlayers(), false), tournament);
			handHistory.GameDescription.Identifier = table.GetRoomId();
			// Cash table names join order id, table name and room id with dashes; tournament
			// tables use the bare table name.
			handHistory.TableName = !table.IsTournament() ? $"{table.GetOrderId()}-{table.GetTableName()}-{table.GetRoomId()}" : $"{table.GetTableName()}";
			foreach (var seatStack in response.SeatStacks)
			{
				if (!table.GetSeatUsers()
					.ContainsKey(seatStack.SeatId)) throw new PCCInternalException(new NonLocalizableString($"unknown seat:{seatStack.SeatId}, handId:{handId}, users:{table.GetSeatUsers().Count}, seats:{response.SeatStacks.Length}"));
				var user = table.GetSeatUsers()[seatStack.SeatId];
				// Player names are the numeric user ids, with the display name kept as the nick;
				// seats are stored 1-based.
				var player = new Player() {PlayerName = user.GetUserId()
					.ToString(), PlayerNick = user.Name, StartingStack = seatStack.Stack, SeatNumber = seatStack.SeatId + 1, IsSittingOut = false};
				handHistory.Players.Add(player);
			}
			handHistory.DealerButtonPosition = GetDealerSeat(response, table) + 1;
		}

		/// <summary>
		/// Runs only as a deferred action, so new blinds and ante reach the table at a hand
		/// boundary or deal and shape the next hand's description.
		/// </summary>
		private void ParseBlindStatusBroadcast(BlindStatusBroadcast broadcast,
			TableState table)
		{
			table.SetBlindLevel(broadcast.Blind);
			table.Ante = broadcast.Ante;
		}

		/// <summary>
		/// Adds the board cards of a new street and ignores a broadcast for the street the board is
		/// already on, so a repeated round start adds no duplicate cards.
		/// </summary>
		private void ParseRoundStartBroadcast(RoundStartBroadcast broadcast,
			TableState table,
			HandHistory handHistory)
		{
			if (broadcast.Cards != null)
			{
				var street = handHistory.CommunityCards.Street;
				if (IsRoundAlreadyDealt(broadcast.Round, street)) return;
				foreach (var card in broadcast.Cards) handHistory.CommunityCards.Add(ConvertCard(card));
			}
		}

		/// <summary>
		/// At the end of a betting round, each seat that stood up in the hand and has not folded
		/// gets a zero-amount fold on the current street; seats with no player or an existing fold
		/// are just dropped. The set is empty afterwards.
		/// </summary>
		private void ParseRoundOverBroadcast(RoundOverBroadcast broadcast,
			TableState table,
			HandHistory handHistory)
		{
			table.SetPots(broadcast.Pots);
			foreach (var seat in table.GetStandUpSeats()
				.ToArray())
			{
				var player = GetPlayer(handHistory, seat + 1, false);
				if (player == null)
				{
					table.GetStandUpSeats()
						.Remove(seat);
					continue;
				}
				if (handHistory.HandActions.LastOrDefault(x => x.PlayerName == player.PlayerName && x.HandActionType == HandActionType.FOLD) != null)
				{
					table.GetStandUpSeats()
						.Remove(seat);
					continue;
				}
				handHistory.HandActions.Add(new HandAction(player.PlayerName, HandActionType.FOLD, 0m, handHistory.CommunityCards.Street, false, 0));
				table.GetStandUpSeats()
					.Remove(seat);
			}
		}

		/// <summary>
		/// Before recording the action, players whose seats stood up and lie strictly between the
		/// last actor and this actor in seat order get a zero-amount fold, so seats passed over are
		/// folded in turn order.
		/// </summary>
		private void ParseActionBroadcast(ActionBroadcast broadcast,
			TableState table,
			HandHistory handHistory)
		{
			if (table.GetStandUpSeats()
				.Count > 0 && handHistory.HandActions.Count > 0)
			{
				var lastAction = handHistory.HandActions.Last();
				var lastPlayer = handHistory.Players[lastAction.PlayerName];
				var lastSeat = lastPlayer.SeatNumber;
				var actionSeat = broadcast.SeatId + 1;
				// Example: last actor at seat 6 and this actor at seat 2 wraps around, so stood-up
				// seats 7, 8 and 1 qualify but 3 to 5 do not; last actor 2 and actor 6 select only
				// seats 3 to 5.
				foreach (var player in handHistory.Players.Where(player =>
				{
					if (table.GetStandUpSeats()
						.Contains(player.SeatNumber - 1))
					{
						if (actionSeat > lastSeat) return lastSeat < player.SeatNumber && player.SeatNumber < actionSeat;
						return player.SeatNumber < actionSeat || lastSeat < player.SeatNumber;
					}
					return false;
				}))
				{
					handHistory.HandActions.Add(new HandAction(player.PlayerName, HandActionType.FOLD, 0m, handHistory.CommunityCards.Street, false, 0));
					table.GetStandUpSeats()
						.Remove(player.SeatNumber - 1);
				}
			}
			// Throws when the seat has no player, even for action types that are then ignored.
			var playerName = GetPlayerName(handHistory, broadcast.SeatId + 1);
			if (blindActionsMap.ContainsKey(broadcast.ActionType))
			{
				// Blinds, antes, posts and straddles always go on the preflop street.
				handHistory.HandActions.Add(new HandAction(playerName, blindActionsMap[broadcast.ActionType], broadcast.Amount, Street.Preflop, false, 0));
				return;
			}
			if (actionsMap.ContainsKey(broadcast.ActionType))
			{
				HandAction action;
				var actionType = actionsMap[broadcast.ActionType];
				// An all-in removes the seat from the stand-up set, as does a fold below, so no
				// extra fold is added for it later.
				if (allInActionTypes.Contains(actionType) && broadcast.RemainingStack == 0L)
				{
					action = new AllInAction(playerName, broadcast.Amount, handHistory.CommunityCards.Street, false, actionType, 0);
					table.GetStandUpSeats()
						.Remove(broadcast.SeatId);
				}
				else
				{
					action = new HandAction(playerName, actionType, broadcast.Amount, handHistory.CommunityCards.Street, false, 0);
					if (action.HandActionType == HandActionType.FOLD) table.GetStandUpSeats()
						.Remove(broadcast.SeatId);
				}
				handHistory.HandActions.Add(action);
			}
		}

		/// <summary>
		/// Two cards unless Omaha; Omaha gets five for the four listed five-card codes and four for
		/// every other code.
		/// </summary>
		private int GetHoleCardsCount(bool isOmaha,
			GameCode gameCode)
		{
			if (!isOmaha) return 2;
			switch (gameCode)
			{
				case GameCode.FiveCardOmaha:
				case GameCode.FiveCardOmahaSng:
				case GameCode.FiveCardOmahaMtt:
				case GameCode.FiveCardOmahaHiLoMtt:
					return 5;
				default:
					return 4;
			}
		}

		/// <summary>
		/// Gives the hero the dealt cards. With no hero id yet, it searches the seat users for a
		/// hero id already known on any state sharing this table's handle or its non-zero
		/// connection id, and adopts the first match. Cards are set only when their count fits the
		/// game, so a partial deal leaves HoleCards unset.
		/// </summary>
		private void ParseHandCardResponse(HandCardResponse response,
			TableState table,
			HandHistory handHistory)
		{
			TableUser hero;
			if (table.GetHeroId() <= 0L)
			{
				var knownHeroIds = GetKnownHeroIds(table);
				hero = table.GetSeatUsers()
					.Values.FirstOrDefault(p => knownHeroIds.Contains(p.GetUserId()));
				if (hero != null)
				{
					table.SetHeroId(hero.GetUserId());
					table.SetHeroName(hero.Name);
					LogProvider.Log.Info($"hero get fixed, serverId:{table.GetRoomId()}, tableId:{table.GetHandle()}, order:{table.GetTableId()}");
				}
			}
			else hero = table.GetSeatUsers()
				.Values.FirstOrDefault(p => p.GetUserId() == table.GetHeroId());
			if (hero == null) LogProvider.Log.Warn($"not valid hero found, handId:{handHistory.HandId}, serverId:{table.GetRoomId()}, order:{table.GetHeroId()}, tableId:{table.GetHandle()}, order:{table.GetTableId()}");
			else
			{
				var heroPlayer = handHistory.Players.FirstOrDefault(p => p.PlayerName == hero.GetUserId().ToString());
				if (heroPlayer == null) LogProvider.Log.Warn($"not valid hero found, handId:{handHistory.HandId}, serverId:{table.GetRoomId()}, order:{table.GetHeroId()}, tableId:{table.GetHandle()}, order:{table.GetTableId()}");
				else
				{
					handHistory.Hero = heroPlayer;
					var cards = ConvertCards(response);
					var cardsCount = GetHoleCardsCount(table.IsOmaha(), table.GetGameCode());
					if (cards.Length == cardsCount) heroPlayer.HoleCards = HoleCards.FromCards(heroPlayer.PlayerName, cards);
				}
			}
		}

		/// <summary>
		/// Records a SHOW at showdown plus the cards once per player; a later show for the same
		/// player, from either show message, is ignored. A card count that does not fit the game
		/// adds nothing.
		/// </summary>
		private void AddShowdownCards(HandHistory handHistory,
			TableState table,
			Player player,
			Card[] cards)
		{
			if (handHistory.HandActions.Any(a => a.PlayerName == player.PlayerName && a.HandActionType == HandActionType.SHOW)) return;
			var cardsCount = GetHoleCardsCount(table.IsOmaha(), table.GetGameCode());
			if (cards.Length == cardsCount)
			{
				handHistory.HandActions.Add(new HandAction(player.PlayerName, HandActionType.SHOW, 0m, Street.Showdown, false, 0));
				player.HoleCards = HoleCards.FromCards(player.PlayerName, cards);
			}
		}

		/// <summary>
		/// Each shown hand needs a seated player; a seat with none throws and drops the hand.
		/// </summary>
		private void ParseShowHandResponse(ShowHandResponse response,
			TableState table,
			HandHistory handHistory)
		{
			foreach (var hand in response.Hands)
			{
				AddShowdownCards(handHistory, table, GetPlayer(handHistory, hand.SeatId + 1, true), ConvertCards(hand));
			}
		}

		/// <summary>
		/// One WINS action per record, each with its pot number, while Win accumulates across pots.
		/// Example: records of 300 and 120 for one seat give Win 420 before scaling.
		/// </summary>
		private void ParseWinnerResponse(SnapshotBundle snapshot,
			TableState table,
			HandHistory handHistory)
		{
			if (snapshot.Records == null) return;
			foreach (var record in snapshot.Records)
			{
				var player = GetPlayer(handHistory, record.Seat + 1, true);
				handHistory.HandActions.Add(new WinningsAction(player.PlayerName, HandActionType.WINS, record.Amount, record.PotNumber, 0));
				player.Win += record.Amount;
			}
		}

		private void ParseShowMyCardBroadcast(ShowMyCardBroadcast broadcast,
			TableState table,
			HandHistory handHistory)
		{
			AddShowdownCards(handHistory, table, GetPlayer(handHistory, broadcast.SeatId + 1, true), ConvertCards(broadcast));
		}

		/// <summary>
		/// Winning is stored raw; FinalizeHandHistory divides it by 100.
		/// </summary>
		private void ParseUserSngOverResponse(UserSngOverResponse response,
			TableState table,
			HandHistory handHistory)
		{
			handHistory.GameDescription.Tournament.FinishPosition = response.Rank;
			handHistory.GameDescription.Tournament.Winning = response.Reward.Amount;
		}

		/// <summary>
		/// Adds the occupied seats of the new room info without removing seats that are no longer
		/// listed.
		/// </summary>
		private void ParseChangeTableResponse(ChangeTableResponse response,
			TableState table)
		{
			UpdateSeatUsers(response.RoomInfo, table);
		}

		/// <summary>
		/// Hero ids from every state, this one included, that shares its handle or its connection
		/// id when that id is non-zero; states with hero id 0 are left out.
		/// </summary>
		private long[] GetKnownHeroIds(TableState table)
		{
			return tables.Values.Where(x => (x.GetHandle() == table.GetHandle() || x.GetConnectionId() == table.GetConnectionId() && x.GetConnectionId() != 0) && x.GetHeroId() != 0L)
				.Select(x => x.GetHeroId())
				.ToArray();
		}

		/// <summary>
		/// The low four bits minus 2 give the rank index and bits 8 to 11 minus 1 the suit index,
		/// which SuitsMap remaps before building suit × 13 + rank. Example: value 270 has low bits
		/// 14 and bits 8 to 11 equal to 1, so rank 12 and suit 0, mapped to 1, giving card 25.
		/// </summary>
		private static Card ConvertCard(int value)
		{
			var rank = (value & 15) - 2;
			var suit = ((value & 3840) >> 8) - 1;
			return Card.GetCardFromIntValue(SuitsMap[suit] * 13 + rank);
		}

		/// <summary>
		/// Reads the five card slots and drops values of 0 or below, so a two-card hand yields two
		/// cards.
		/// </summary>
		private static Card[] ConvertCards(ICardHolder cardHolder)
		{
			var cards = new List<int>() {cardHolder.GetCard1(), cardHolder.GetCard2(), cardHolder.GetCard3(), cardHolder.GetCard4(), cardHolder.GetCard5()}.Where(v => v > 0);
			return cards.Select(v => ConvertCard(v))
				.ToArray();
		}

		private static string GetPlayerName(HandHistory handHistory,
			int seatNumber)
		{
			return GetPlayer(handHistory, seatNumber, true).PlayerName;
		}

		/// <summary>
		/// Matches by 1-based seat number; with throwIfNotFound false a missing seat gives null.
		/// </summary>
		private static Player GetPlayer(HandHistory handHistory,
			int seatNumber,
			bool throwIfNotFound = true)
		{
			var player = handHistory.Players.FirstOrDefault(x => x.SeatNumber == seatNumber);
			if (player == null && throwIfNotFound) throw new PCCInternalException(new NonLocalizableString($"not found player, index:{seatNumber}"));
			return player;
		}

		/// <summary>
		/// True when the broadcast round is the street the board is already on.
		/// </summary>
		private static bool IsRoundAlreadyDealt(RoundStreet round,
			Street street)
		{
			if (round == RoundStreet.Preflop && street == Street.Preflop) return true;
			if (round == RoundStreet.Flop && street == Street.Flop) return true;
			if (round == RoundStreet.Turn && street == Street.Turn) return true;
			if (round == RoundStreet.River && street == Street.River) return true;
			return false;
		}
	}
}
