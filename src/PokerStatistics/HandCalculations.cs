/*
 * Derives two per-hand totals from a parsed hand history by splitting its actions into winnings
 * and non-winnings actions.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using HandHistories.Objects.Hand;

namespace PokerStatistics
{
    internal static class HandCalculations
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static decimal CalculateTotalBet(HandHistory handHistory)
        {
            // Returns the magnitude of the summed non-winnings amounts, so actions of -2 and -5
            // give 7.
            return Math.Abs(handHistory.HandActions.Where(p => !p.IsWinningsAction).Sum(a => a.Amount));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static decimal CalculateRake(HandHistory handHistory)
        {
            decimal winnings = handHistory.HandActions.Where(p => p.IsWinningsAction).Sum(p => p.Amount);
            // Rake is whatever part of the pot was not paid out: a pot of 10 with 9.5 in winnings
            // gives 0.5.
            return handHistory.TotalPot.Value - winnings;
        }
    }   
}
