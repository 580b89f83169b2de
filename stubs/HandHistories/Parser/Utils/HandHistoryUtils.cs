// Stand-in for the HandHistories library (third-party, not served): written from this project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using HandHistories.Objects.Actions;
using HandHistories.Objects.Cards;
using HandHistories.Objects.Hand;

namespace HandHistories.Parser.Utils
{
    /// <summary>Works out a hand's all-ins, bets, uncalled bet, pot, sitting-out players and rake from its actions.</summary>
    public static class HandHistoryUtils
    {
        /// <summary>
        /// Gives each all-in the type it had on its street: a call when it goes no higher than the
        /// highest street total so far, a bet when nothing was bet yet, otherwise a raise.
        /// </summary>
        public static void UpdateAllInActions(HandHistory hand)
        {
            var streetTotals = new Dictionary<string, decimal>();
            var street = Street.Init;
            foreach (var action in hand.HandActions)
            {
                if (action.Street != street)
                {
                    streetTotals.Clear();
                    street = action.Street;
                }
                if (!action.IsBlinds && !action.IsGameAction) continue;
                var highest = streetTotals.Values.DefaultIfEmpty(0m).Max();
                streetTotals.TryGetValue(action.PlayerName, out var streetTotal);
                // Antes are dead money: they do not count in the street's bets.
                if (action.HandActionType != HandActionType.ANTE) streetTotals[action.PlayerName] = streetTotal += action.Amount;
                if (action is AllInAction allIn) allIn.SourceActionType = streetTotal <= highest ? HandActionType.CALL : highest == 0m ? HandActionType.BET : HandActionType.RAISE;
            }
        }

        /// <summary>Sets each player's Bet to what he put into the pot.</summary>
        public static void CalculateBets(HandHistory hand)
        {
            foreach (var player in hand.Players) player.Bet = PlayerPutIn(hand, player.PlayerName);
        }

        /// <summary>
        /// When one player put in more than anyone else (antes aside), the difference comes back to
        /// him as an UNCALLED_BET after the last bet of the hand, and leaves his Bet. The only caller
        /// passes false for the flag, and nothing here depends on it.
        /// </summary>
        public static void CalculateUncalledBets(HandHistory hand, bool flag)
        {
            var totals = hand.HandActions.Where(a => a.HandActionType != HandActionType.ANTE)
                .GroupBy(a => a.PlayerName)
                .Select(g => new {PlayerName = g.Key, Total = g.Sum(PutIn)})
                .OrderByDescending(x => x.Total)
                .ToList();
            if (totals.Count == 0) return;
            var top = totals[0].PlayerName;
            var uncalled = totals[0].Total - (totals.Count > 1 ? totals[1].Total : 0m);
            if (uncalled <= 0m) return;
            var street = hand.HandActions.Last(a => a.PlayerName == top && IsPutIn(a)).Street;
            hand.HandActions.Insert(hand.HandActions.FindLastIndex(IsPutIn) + 1, new HandAction(top, HandActionType.UNCALLED_BET, uncalled, street, false, 0));
            var player = hand.Players[top];
            if (player != null) player.Bet = PlayerPutIn(hand, top);
        }

        /// <summary>TotalPot is all that was put in, less what came back uncalled.</summary>
        public static void CalculateTotalPot(HandHistory hand)
        {
            hand.TotalPot = hand.HandActions.Sum(PutIn);
        }

        /// <summary>Players without any action in the hand are marked sitting out and removed.</summary>
        public static void RemoveSittingOutPlayers(HandHistory hand)
        {
            foreach (var player in hand.Players) player.IsSittingOut = !hand.HandActions.Any(a => a.PlayerName == player.PlayerName);
            hand.Players.RemoveAll(p => p.IsSittingOut);
        }

        /// <summary>Rake is the total pot less the winnings, never below 0.</summary>
        public static void CalculateRake(HandHistory hand)
        {
            hand.Rake = Math.Max(0m, (hand.TotalPot ?? 0m) - hand.WinningActions.Sum(a => a.Amount));
        }

        private static bool IsPutIn(HandAction action)
        {
            return action.IsBlinds || action.IsGameAction;
        }

        private static decimal PutIn(HandAction action)
        {
            return IsPutIn(action) ? action.Amount : action.HandActionType == HandActionType.UNCALLED_BET ? -action.Amount : 0m;
        }

        private static decimal PlayerPutIn(HandHistory hand, string playerName)
        {
            return hand.HandActions.Where(a => a.PlayerName == playerName).Sum(PutIn);
        }
    }
}
