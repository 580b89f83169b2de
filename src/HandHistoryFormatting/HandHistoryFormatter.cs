/*
 * Turns a parsed HandHistory into one multi-line text record: a header, seats, actions grouped by
 * street, any extra board runs, then showdown, winnings and summary. FormatHand drives the whole
 * pass. It first folds an uncalled straddle back into the straddler's winnings, then stores the
 * hand in currentHand, which the private helpers read for players, blinds, pot and rake. Amounts
 * go through FormatMoney, which prefixes currencySymbol; tournament hands clear that symbol on the
 * instance. Formatting runs under the invariant culture, and any failure is rethrown as
 * PCCInternalException carrying the hand id.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using HandHistories.Objects.Actions;
using HandHistories.Objects.Cards;
using HandHistories.Objects.GameDescription;
using HandHistories.Objects.Hand;
using HandHistories.Objects.Players;
using AlraNor.Common.Exceptions;
using AlraNor.Common.Linq;
using AlraNor.Common.Resources;
using Microsoft.Practices.ServiceLocation;

namespace HandHistoryFormatting
{
    /// <summary>
    /// Holds per-call state in currentHand and currencySymbol, so one instance should format one
    /// hand at a time.
    /// </summary>
    internal class HandHistoryFormatter
    {
        #region Constructors
        private readonly bool usePlayerId;
        private readonly bool blindAndPrefaceAlways;
        /// <summary>
        /// Takes the name choice directly and does not touch the settings store or service locator.
        /// </summary>
        public HandHistoryFormatter(bool usePlayerId, bool blindAndPrefaceAlways = false)
        {
            currencySymbol = "$";
            gameDescription = "Game";
            // A true usePlayerId flag shows PlayerName and a false one shows PlayerNick.
            this.usePlayerId = usePlayerId;
            this.blindAndPrefaceAlways = blindAndPrefaceAlways;
        }
        /// <summary>
        /// Resolves ISettingsStore through ServiceLocator.Current, so a locator must be configured
        /// before this runs. blindAndPrefaceAlways keeps its default of false here.
        /// </summary>
        public HandHistoryFormatter()
        {
            currencySymbol = "$";
            gameDescription = "Game";

            var settingsStore = ServiceLocator.Current.GetInstance<ISettingsStore>();
            usePlayerId = settingsStore.GetSettings().UsePlayerId;
        }

        /// <summary>
        /// Chains to the settings-reading constructor first, so UsePlayerId still comes from
        /// ISettingsStore; only the game description and the blind/preface flag are overridden.
        /// </summary>
        public HandHistoryFormatter(string gameDesc, bool blindAndPrefaceAlways = false)
            : this()
        {
            gameDescription = gameDesc;
            this.blindAndPrefaceAlways = blindAndPrefaceAlways;
        }
        #endregion

        #region Non-public instance fields
        private string currencySymbol;
        #endregion

        #region Non-public instance fields
        /// <summary>
        /// Set by FormatHand before any helper runs; GetDisplayNameByPlayerName,
        /// GetFoldDescription, FormatAction and AppendTotalPot all read players and limits from it.
        /// </summary>
        private HandHistory currentHand;
        private readonly string gameDescription;
        #endregion

        #region Public methods
        public string FormatHand(HandHistory handToConvert)
        {
            // Runs before currentHand is set and changes the caller's hand object in place, so the
            // straddle adjustment is visible after this call returns.
            this.MergeUncalledStraddle(handToConvert);
            this.currentHand = handToConvert;

            // The thread culture is saved here and restored in the finally block. Decimals and
            // dates are therefore written with '.' and invariant rules whatever culture the caller
            // uses.
            var previousCulture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

                var builder = new StringBuilder();

                if (handToConvert.GameDescription.IsTournament)
                {
                    // Clears the symbol for the rest of this instance's life, so later cash hands
                    // formatted by the same formatter also print bare amounts.
                    this.currencySymbol = string.Empty;
                    builder.AppendLine(string.Format("{0} #{1}, #{2}, ${3}+${4} ({5}) - Level: {6}/{7}, {8:yyyy-MM-dd HH:mm:ss}", this.gameDescription, handToConvert.HandId, handToConvert.GameDescription.Tournament.TournamentId, handToConvert.GameDescription.Tournament.BuyIn.PrizePoolValue, handToConvert.GameDescription.Tournament.BuyIn.Rake, GetGameTypeName(handToConvert.GameDescription.GameType), handToConvert.GameDescription.Limit.SmallBlind, handToConvert.GameDescription.Limit.BigBlind, handToConvert.DateOfHandUtc.ToString("yyyy-MM-dd HH:mm:ss")));
                    builder.AppendLine(string.Format("{0} - {1} Max {2} Seat #{3} is the button", handToConvert.GameDescription.Tournament.TournamentId, handToConvert.TableName, handToConvert.GameDescription.SeatType.MaxPlayers, handToConvert.DealerButtonPosition));
                }
                else
                {
                    // For six-plus hold'em with the flag set, the header shows the ante value in
                    // both blind positions, e.g. an ante of 1 prints "1/1 1-Ante".
                    if (handToConvert.GameDescription.GameType == GameType.NoLimitHoldem6P && this.blindAndPrefaceAlways)
                    {
                        builder.AppendLine(string.Format("{0} #{1}, {2}/{3} {2}-Ante - {4:yyyy-MM-dd HH:mm:ss}", this.gameDescription, handToConvert.HandId, handToConvert.GameDescription.Limit.Ante, handToConvert.GameDescription.Limit.Ante, handToConvert.DateOfHandUtc.ToString("yyyy-MM-dd HH:mm:ss")));
                    }
                    else
                    {
                        builder.AppendLine(string.Format("{0} #{1}, {2} ({3}/{4}) - {5:yyyy-MM-dd HH:mm:ss}", this.gameDescription, handToConvert.HandId, GetGameTypeName(handToConvert.GameDescription.GameType), handToConvert.GameDescription.Limit.SmallBlind, handToConvert.GameDescription.Limit.BigBlind, handToConvert.DateOfHandUtc.ToString("yyyy-MM-dd HH:mm:ss")));
                    }

                    builder.AppendLine(string.Format("{0} Max {1} Seat #{2} is the button", handToConvert.TableName, handToConvert.GameDescription.SeatType.MaxPlayers, handToConvert.DealerButtonPosition));
                }

                // Deferred LINQ query over Players; it is re-enumerated for seats, showdown and
                // summary, each time in seat-number order.
                var orderedPlayers = from player in handToConvert.Players orderby player.SeatNumber select player;
                foreach (var seatedPlayer in orderedPlayers)
                {
                    builder.AppendLine(string.Format("Seat {0}: {1} ({2} in chips)", seatedPlayer.SeatNumber, this.GetDisplayName(seatedPlayer), this.FormatMoney(seatedPlayer.StartingStack)));
                }

                var isFirstAction = true;
                var currentStreet = Street.Preflop;
                var contributions = new Dictionary<string, decimal>();

                var smallBlindPlayerName = string.Empty;
                var bigBlindPlayerName = string.Empty;

                BoardCards multipleRunBoard = null;

                // Summary is the default start street. The "Board: " prefix is added only to
                // headers whose street is at or after this start street.
                var multipleRunStartStreet = Street.Summary;
                if (handToConvert.IsRunItMultiple)
                {
                    multipleRunBoard = handToConvert.CommunityCardsMultipleRun.First();
                    // The first second-run board's card count decides where the second run starts:
                    // 5 cards means from the flop, 2 from the turn, anything else from the river.
                    multipleRunStartStreet = multipleRunBoard.Count == 5 ? Street.Flop : multipleRunBoard.Count == 2 ? Street.Turn : Street.River;
                }

                foreach (var handAction in handToConvert.HandActions)
                {
                    if (handAction.Street == Street.Showdown)
                    {
                        // Showdown actions are skipped here; showdown text is built later from
                        // fold data and hole cards.
                        continue;
                    }

                    if (handAction.Street == Street.Summary)
                    {
                        break;
                    }

                    // The preflop header and hero cards are printed before the first non-blind
                    // action, so posted blinds and antes appear above them.
                    if (isFirstAction && !handAction.IsBlinds)
                    {
                        builder.AppendLine("** Dealing Preflop **");

                        if (handToConvert.HeroName != null)
                        {
                            var hero = handToConvert.Players.FirstOrDefault(x => x.PlayerName == handToConvert.HeroName);
                            if (hero != null)
                            {
                                builder.AppendLine("Dealt to " + this.GetDisplayName(hero) + " [" + hero.HoleCards?.ToString(", ", 4) + "]");
                            }
                        }

                        isFirstAction = false;
                    }

                    // A street change prints the board header and resets contributions. Raise
                    // sizes in FormatAction are therefore measured only within the current street.
                    if (currentStreet != handAction.Street)
                    {
                        builder.AppendLine(this.FormatStreetHeader(handAction.Street, handToConvert, multipleRunStartStreet <= handAction.Street ? "Board: " : string.Empty));
                        currentStreet = handAction.Street;
                        contributions.Clear();
                    }

                    switch (handAction.HandActionType)
                    {
                        // Blind posters are remembered for the "(small blind)" and "(big blind)"
                        // labels in the seat summary.
                        case HandActionType.SMALL_BLIND:
                            smallBlindPlayerName = handAction.PlayerName;
                            break;
                        case HandActionType.BIG_BLIND:
                            bigBlindPlayerName = handAction.PlayerName;
                            break;
                    }

                    builder.AppendLine(this.FormatAction(handAction, contributions, handToConvert.GameDescription.GameType == GameType.NoLimitHoldem6P));
                }

                // If the community cards have cards that weren't dealt with in hand actions yet (because of all-ins)
                // Deal with those now
                if (handToConvert.CommunityCards.Street > currentStreet)
                {
                    for (var street = currentStreet + 1; street <= handToConvert.CommunityCards.Street; street++)
                    {
                        builder.AppendLine(this.FormatStreetHeader(street, handToConvert, multipleRunStartStreet <= street ? "Board: " : string.Empty));
                    }
                }

                if (handToConvert.IsRunItMultiple)
                {
                    for (var street = multipleRunStartStreet; street <= handToConvert.CommunityCards.Street; street++)
                    {
                        // The flop shown for the second run comes from the second-run board when
                        // that run starts on the flop, and from the main board otherwise.
                        var boardText = string.Join(", ", multipleRunStartStreet == Street.Flop ? multipleRunBoard.Take(3).Select(x => x.ToString()) : handToConvert.CommunityCards.Take(3).Select(x => x.ToString()));

                        // Indices into the second-run board depend on where it starts. From the
                        // flop, the turn is index 3 and the river index 4. From the turn, the turn
                        // is index 0 and the river index 1. From the river, the turn is the first
                        // run's and the river is index 0.
                        var turnIndex = multipleRunStartStreet == Street.Flop ? 3 : 0;

                        if (street == Street.Flop)
                        {
                            builder.AppendLine("Board [" + boardText + "]");
                        }

                        if (street == Street.Turn)
                        {
                            builder.AppendLine(string.Format("Board [{0}] [{1}]", boardText, multipleRunBoard[turnIndex]));
                        }

                        if (street == Street.River)
                        {
                            // From the river, the line reuses the main board's turn card (index 3)
                            // and takes the river from index 0 of the second-run board.
                            var riverIndex = multipleRunStartStreet == Street.Turn ? 1 : multipleRunStartStreet == Street.Flop ? 4 : 0;
                            builder.AppendLine(string.Format("Board [{0}] [{1}] [{2}]", boardText, multipleRunStartStreet == Street.River ? handToConvert.CommunityCards[3] : multipleRunBoard[turnIndex], multipleRunBoard[riverIndex]));
                        }
                    }
                }

                builder.AppendLine("** Showdown **");

                // Maps each folder to the street of their fold. Each player may fold at most once,
                // since ToDictionary throws on a repeated name and the catch below then wraps it.
                var foldStreets = handToConvert.HandActions.Where(x => x.IsFold).Select(x => new
                {
                    x.PlayerName,
                    x.Street
                }).ToDictionary(x => x.PlayerName, x => x.Street);
                // Every player without a fold counts as reaching showdown, including one who won
                // uncontested.
                var showdownPlayers = (from player in orderedPlayers where !foldStreets.ContainsKey(player.PlayerName) select player).ToArray();
                foreach (var showdownPlayer in showdownPlayers)
                {
                    // With two or more players left, each shows cards or "mucks"; a lone remaining
                    // player is written as "mucked".
                    var showdownText = showdownPlayers.Length > 1 ? showdownPlayer.hasHoleCards ? "shows [" + showdownPlayer.HoleCards.ToString(", ", 4) + "]" : "mucks" : "mucked";
                    builder.AppendLine(this.GetDisplayName(showdownPlayer) + ": " + showdownText);
                }

                var winningActions = handToConvert.WinningActions;

                this.AppendWinnings(builder, winningActions);

                builder.AppendLine("** Summary **");

                this.AppendTotalPot(builder, winningActions);

                if (handToConvert.CommunityCards.Count > 0)
                {
                    // This uses the main board; with multiple runs it is labelled as the first
                    // run.
                    var boardText = handToConvert.CommunityCards.ToString(", ");
                    var boardPrefix = handToConvert.IsRunItMultiple ? "Board: " : string.Empty;

                    if (!string.IsNullOrEmpty(boardPrefix))
                    {
                        builder.AppendLine("First run:");
                    }

                    builder.AppendLine(boardPrefix + "[" + boardText + "]");

                    if (!string.IsNullOrEmpty(boardPrefix))
                    {
                        var secondRunText = handToConvert.CommunityCardsMultipleRun.First().ToString(", ");
                        // Keeps the leading part of the first-run text and swaps in the second-run
                        // cards as its tail. With five first-run cards and two second-run cards,
                        // the first three cards and their separator are kept and the two new cards
                        // follow. This assumes card texts of equal width.
                        secondRunText = boardText.Substring(0, boardText.Length - secondRunText.Length) + secondRunText;
                        builder.AppendLine("Second run: Board: [" + secondRunText + "]");
                    }
                }

                foreach (var summaryPlayer in orderedPlayers)
                {
                    // The labels are checked in order button, small blind, big blind, so a button
                    // who posted a blind is labelled only as the button.
                    var positionText = summaryPlayer.SeatNumber == handToConvert.DealerButtonPosition ? " (button)" : summaryPlayer.PlayerName == smallBlindPlayerName ? " (small blind)" :
                        summaryPlayer.PlayerName == bigBlindPlayerName ? " (big blind)" : string.Empty;
                    Street foldStreet;
                    string resultText;
                    // Cases in order: a folder gets a fold description; a player alone at showdown
                    // "collected"; a showdown player with zero win "lost"; any other "won" or
                    // "collected", depending on whether hole cards are known.
                    if (foldStreets.TryGetValue(summaryPlayer.PlayerName, out foldStreet))
                    {
                        resultText = this.GetFoldDescription(summaryPlayer, foldStreet);
                    }
                    else if (showdownPlayers.Length < 2)
                    {
                        resultText = "collected (" + this.FormatMoney(summaryPlayer.Win) + ")";
                    }
                    else if (summaryPlayer.Win == 0)
                    {
                        resultText = summaryPlayer.hasHoleCards ? "showed [" + summaryPlayer.HoleCards.ToString(", ", 4) + "] and lost" : "lost";
                    }
                    else
                    {
                        resultText = summaryPlayer.hasHoleCards ? "showed [" + summaryPlayer.HoleCards.ToString(", ", 4) + "] and won (" + this.FormatMoney(summaryPlayer.Win) + ")" : "collected (" + this.FormatMoney(summaryPlayer.Win) + ")";
                    }

                    builder.AppendLine(string.Format("Seat {0}: {1}{2} {3}", new object[]
                    {
                        summaryPlayer.SeatNumber,
                        this.GetDisplayName(summaryPlayer),
                        positionText,
                        resultText
                    }));
                }

                return builder.ToString();
            }
            catch (Exception ex)
            {
                // Every failure, including the ArgumentException types thrown by the helpers, is
                // rethrown with the hand id and the original exception as the inner one.
                throw new PCCInternalException(new NonLocalizableString($"Could not convert to gg-format for hand#{handToConvert.HandId}"), ex);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = previousCulture;
            }
        }
        #endregion

        #region Non-public methods
        /// <summary>
        /// Writes one "collected" line per winning action. Pot labels depend on the number of
        /// distinct PotNumber values among WinningsAction entries.
        /// </summary>
        private void AppendWinnings(StringBuilder builder, IEnumerable<HandAction> winningActions)
        {
            var potCount = winningActions.OfType<WinningsAction>().GroupBy(x => x.PotNumber).Count();
            foreach (var winningAction in winningActions)
            {
                var winningsAction = winningAction as WinningsAction;
                if (winningsAction != null)
                {
                    // With one pot, no label is added. With two, pot 0 reads " from main pot" and
                    // any other " from side pot". With three or more, side pots also get their
                    // number: PotNumber 2 winning 10 prints "collected $10 from side pot Pot 2".
                    var potName = potCount > 1 ? winningsAction.PotNumber == 0 ? " from main pot" : " from side pot" : string.Empty;
                    var potIndex = potCount > 2 ? winningsAction.PotNumber == 0 ? "" : string.Format(" {0}", winningsAction.PotNumber) : string.Empty;
                    builder.AppendLine(this.GetDisplayNameByPlayerName(winningsAction.PlayerName) + (" collected " + this.FormatMoney(winningsAction.Amount) + potName + " Pot" + potIndex));
                }
                else
                {
                    // Winning actions that are not WinningsAction carry no pot number and get a
                    // plain " Pot".
                    builder.AppendLine(this.GetDisplayNameByPlayerName(winningAction.PlayerName) + (" collected " + this.FormatMoney(winningAction.Amount) + " Pot"));
                }
            }
        }

        /// <summary>
        /// Writes the "Total Pot(...) | Rake ..." summary line. A null TotalPot or Rake prints as
        /// 0.
        /// </summary>
        private void AppendTotalPot(StringBuilder builder, IEnumerable<HandAction> winningActions)
        {
            builder.Append("Total Pot(" + this.FormatMoney(this.currentHand.TotalPot ?? 0m));
            // Pots are grouped by PotNumber and ordered ascending. Each group's amounts are
            // summed, so several winners of one pot appear as one figure.
            var pots = winningActions.OfType<WinningsAction>().GroupBy(x => x.PotNumber).OrderBy(x => x.Key);
            var potCount = pots.Count();
            if (potCount > 1)
            {
                var potIndex = 0;
                foreach (var pot in pots)
                {
                    // potIndex counts position in the sorted list, not PotNumber. The first group
                    // is the main pot, and side pots are numbered 1, 2, … only when there are more
                    // than two groups.
                    var potName = potIndex == 0 ? " Main pot " : " Side pot " + (potCount > 2 ? string.Format(" {0}", potIndex) : string.Empty);
                    builder.Append(potName + ", " + this.FormatMoney(pot.Sum(x => x.Amount)));
                    potIndex++;
                }
            }

            builder.AppendLine(") | Rake " + this.FormatMoney(this.currentHand.Rake ?? 0m));
        }

        /// <summary>
        /// When the first straddler never acted again, their uncalled-bet return is merged into
        /// their winnings instead of being listed as returned.
        /// </summary>
        private void MergeUncalledStraddle(HandHistory handToConvert)
        {
            var straddleAction = handToConvert.HandActions.FirstOrDefault(x => x.HandActionType == HandActionType.STRADDLE);
            // Any other game action by the straddler, anything other than the straddle itself,
            // leaves the hand untouched.
            if (straddleAction == null || handToConvert.HandActions.Any(x => x.PlayerName == straddleAction.PlayerName && x.IsGameAction && !(x.HandActionType == HandActionType.STRADDLE)))
            {
                return;
            }

            // Each of the next three lookups must succeed, or nothing changes: the straddler's
            // uncalled bet, their winnings action and their player record.
            var unCalledBetToRemove = handToConvert.HandActions.FirstOrDefault(x => x.PlayerName == straddleAction.PlayerName && x.HandActionType == HandActionType.UNCALLED_BET);
            if (unCalledBetToRemove == null)
            {
                return;
            }

            var winningAction = handToConvert.HandActions.FirstOrDefault(x => x.PlayerName == straddleAction.PlayerName && x.IsWinningsAction);
            if (winningAction == null)
            {
                return;
            }

            var straddlingPlayer = handToConvert.Players.FirstOrDefault(x => x.PlayerName == straddleAction.PlayerName);
            if (straddlingPlayer == null)
            {
                return;
            }

            // The uncalled-bet action is removed, and its amount is added to the winnings action,
            // the hand's total pot and the player's Win. The summary then shows the larger
            // collected figure.
            handToConvert.HandActions.Remove(unCalledBetToRemove);
            winningAction.Amount += unCalledBetToRemove.Amount;
            handToConvert.TotalPot += unCalledBetToRemove.Amount;
            straddlingPlayer.Win += unCalledBetToRemove.Amount;
        }

        private string GetFoldDescription(Player player, Street street)
        {
            // Antes and zero-amount actions do not count as playing. A player whose only chips
            // went in as an ante is marked "did not play the hand".
            var hasPlayed = this.currentHand.HandActions.Any(x => x.PlayerName == player.PlayerName && x.HandActionType != HandActionType.ANTE && x.Amount != 0);

            // Non-preflop streets use the enum name, e.g. "on the Turn".
            var streetText = street == Street.Preflop ? "before Flop" : string.Format("on the {0}", street);
            return "folded " + streetText + (hasPlayed ? string.Empty : " (did not play the hand)");
        }

        /// <summary>
        /// Builds "Name: description" for one action and updates the per-street contributions that
        /// raise sizes are computed from.
        /// </summary>
        private string FormatAction(HandAction handAction, Dictionary<string, decimal> contributions, bool isSixPlusHoldem)
        {
            if (!contributions.ContainsKey(handAction.PlayerName))
            {
                contributions[handAction.PlayerName] = 0m;
            }

            // Antes stay out of the contribution total, so they do not inflate raise sizes.
            if (handAction.HandActionType != HandActionType.ANTE)
            {
                contributions[handAction.PlayerName] += Math.Abs(handAction.Amount);
            }

            var isAllIn = handAction.HandActionType == HandActionType.ALL_IN;
            // For an all-in, the text follows the action it stood for, e.g. a raise, and " and is
            // all-in" is appended at the end.
            var actionType = isAllIn && handAction is AllInAction allInAction ? allInAction.SourceActionType : handAction.HandActionType;

            var description = string.Empty;
            switch (actionType)
            {
                case HandActionType.ANTE:
                    description = "posts the ante " + this.FormatMoney(handAction.Amount);
                    break;
                case HandActionType.SMALL_BLIND:
                    description = "posts small blind " + this.FormatMoney(handAction.Amount);
                    break;
                case HandActionType.BIG_BLIND:
                    // In six-plus hold'em with the flag set, the big blind post is worded as
                    // "little blind".
                    description = isSixPlusHoldem && this.blindAndPrefaceAlways ? "posts little blind " + this.FormatMoney(handAction.Amount) : "posts big blind " + this.FormatMoney(handAction.Amount);
                    break;
                case HandActionType.STRADDLE:
                    description = "straddle " + this.FormatMoney(handAction.Amount);
                    break;
                case HandActionType.POSTS:
                    var postedAmount = Math.Abs(handAction.Amount);
                    // Generic posts are classed by size against the limits. With blinds 1/2, a
                    // post of 4 is a straddle and the contribution is lowered by the small blind
                    // to 3; a post of 2 is a big blind; a post of 1 is a small blind.
                    if (postedAmount > this.currentHand.GameDescription.Limit.BigBlind)
                    {
                        contributions[handAction.PlayerName] -= Math.Abs(this.currentHand.GameDescription.Limit.SmallBlind);

                        description = "straddle " + this.FormatMoney(handAction.Amount);
                    }
                    else if (postedAmount > this.currentHand.GameDescription.Limit.SmallBlind)
                    {
                        description = "posts big blind " + this.FormatMoney(handAction.Amount);
                    }
                    else
                    {
                        description = "posts small blind " + this.FormatMoney(handAction.Amount);
                    }

                    break;
                case HandActionType.FOLD:
                    description = "folds";
                    break;
                case HandActionType.CHECK:
                    description = "checks";
                    break;
                case HandActionType.CALL:
                    description = "calls " + this.FormatMoney(handAction.Amount);
                    break;
                case HandActionType.BET:
                    description = "bets " + this.FormatMoney(handAction.Amount);
                    break;
                case HandActionType.RAISE:
                    // The raise is the player's street total minus the largest total of anyone
                    // else. If another player has 6 in and this player had 2 before adding 16, the
                    // total is 18 and the line reads "raises 12 to 18".
                    var highestOtherContribution = contributions.Where(x => x.Key != handAction.PlayerName).Select(x => x.Value).MaxOrDefault();
                    var playerContribution = contributions[handAction.PlayerName];
                    var raiseAmount = playerContribution - highestOtherContribution;
                    description = "raises " + this.FormatMoney(raiseAmount) + " to " + this.FormatMoney(playerContribution);
                    break;
                case HandActionType.UNCALLED_BET:
                    // Returns early in its own format, with no "Name: " prefix and no all-in
                    // suffix.
                    return "returned " + this.FormatMoney(handAction.Amount) + " to " + this.GetDisplayNameByPlayerName(handAction.PlayerName);
            }

            // Action types not matched above still produce a line, with an empty description after
            // the name.
            description = this.GetDisplayNameByPlayerName(handAction.PlayerName) + ": " + description;
            if (!isAllIn)
            {
                return description;
            }

            return description + " and is all-in";
        }

        /// <summary>
        /// Builds a flop, turn or river header from the main board; every other street throws. The
        /// turn needs at least four community cards and the river five.
        /// </summary>
        private string FormatStreetHeader(Street street, HandHistory hand, string boardPrefix)
        {
            var flopText = string.Join(", ", hand.CommunityCards.Take(3).Select(x => x.ToString()));
            if (street == Street.Flop)
            {
                return "*** FLOP *** " + boardPrefix + "[" + flopText + "]";
            }

            if (street == Street.Turn)
            {
                if (hand.CommunityCards.Count < 4)
                {
                    throw new ArgumentOutOfRangeException("Can not render Turn when community cards doesn't include it yet");
                }

                return string.Format("*** TURN *** {0}[{1}] [{2}]", boardPrefix, flopText, hand.CommunityCards[3]);
            }

            if (street == Street.River)
            {
                if (hand.CommunityCards.Count < 5)
                {
                    throw new ArgumentOutOfRangeException("Can not render Turn when community cards doesn't include it yet");
                }

                return string.Format("*** RIVER *** {0}[{1}] [{2}] [{3}]", boardPrefix, flopText, hand.CommunityCards[3], hand.CommunityCards[4]);
            }

            throw new ArgumentException(string.Format("Street can only be FLOP, TURN or RIVER! {0} not valid! (There should be Preflop, Summary and Showdown implementations as well, but Preflop is handled elsewhere and Summary and Showdown doesn't currently work in DAP/AAAS-format!", street));
        }

        private const string NoLimitHoldemText = "No Limit Hold'em";
        private const string FixedLimitHoldemText = "Fixed Limit Hold'em";
        private const string SpreadLimitHoldemText = "Spread Limit Hold'em";
        private const string PotLimitHoldemText = "Pot Limit Hold'em";
        private const string PotLimitOmahaText = "Pot Limit Omaha";
        private const string FixedLimitOmahaText = "Fixed Limit Omaha";
        private const string NoLimitOmahaText = "No Limit Omaha";

        /// <summary>
        /// Throws ArgumentException for any game type missing from GameTypeNames. Inside
        /// FormatHand, that becomes the wrapped exception.
        /// </summary>
        public static string GetGameTypeName(GameType gameType)
        {
            string gameTypeName;
            if (!HandHistoryFormatter.GameTypeNames.TryGetValue(gameType, out gameTypeName))
            {
                throw new ArgumentException(string.Format("Gametypes of type {0} is not handled!", gameType));
            }

            return gameTypeName;
        }

        private string GetDisplayName(Player p)
        {
            if (!this.usePlayerId)
            {
                return p.PlayerNick;
            }

            return p.PlayerName;
        }

        /// <summary>
        /// Looks the name up in currentHand, so it works only during FormatHand; an unknown name
        /// throws ArgumentException.
        /// </summary>
        private string GetDisplayNameByPlayerName(string playerName)
        {
            var player = this.currentHand.Players.FirstOrDefault(x => x.PlayerName == playerName);
            if (player == null)
            {
                throw new ArgumentException("Didn't find a player with name=" + playerName);
            }

            return this.GetDisplayName(player);
        }

        /// <summary>
        /// Prints the absolute value after the current symbol, so -2.5 becomes "$2.5", or "2.5"
        /// once a tournament has cleared the symbol.
        /// </summary>
        private string FormatMoney(decimal val)
        {
            return string.Format("{0}{1}", this.currencySymbol, Math.Abs(val));
        }

        /// <summary>
        /// Several variants share a base label, e.g. NoLimitHoldem6P prints as "No Limit Hold'em"
        /// and FixedLimitOmaha8 as "Fixed Limit Omaha".
        /// </summary>
        private readonly static Dictionary<GameType, string> GameTypeNames = new Dictionary<GameType, string>
        {
            { GameType.NoLimitHoldem, NoLimitHoldemText },
            { GameType.FixedLimitHoldem, FixedLimitHoldemText },
            { GameType.SpreadLimitHoldem, SpreadLimitHoldemText },
            { GameType.PotLimitHoldem, PotLimitHoldemText },
            { GameType.PotLimitOmaha, PotLimitOmahaText },
            { GameType.NoLimitOmaha, NoLimitOmahaText },
            { GameType.FixedLimitOmaha, FixedLimitOmahaText },
            {
                GameType.NoLimitHoldem6P, NoLimitHoldemText
            },
            {
                GameType.FixedLimitOmaha8, FixedLimitOmahaText
            },
            {
                GameType.FixedLimitEvHi6P, FixedLimitOmahaText
            },
            {
                GameType.FixedLimitEvHiLo3P, FixedLimitOmahaText
            },
            {
                GameType.NoLimitOmaha4P, NoLimitOmahaText
            },
            {
                GameType.NoLimitOmaha5P, NoLimitOmahaText
            },
            {
                GameType.PotLimitOmaha4P, PotLimitOmahaText
            },
            {
                GameType.PotLimitOmahaEvPlo, PotLimitOmahaText
            },
        };
        #endregion
    }
}
