using GameCodes;

namespace GameCodeExtensions
{
    /// <summary>
    /// Groups of game codes that decide the game type of an Omaha hand.
    /// </summary>
    internal static class GameCodeGroups
    {
        /// <summary>
        /// True for the hi-lo variants.
        /// </summary>
        public static bool IsHiLo(GameCode code) => code == GameCode.FiveCardOmahaHiLoMtt;

        /// <summary>
        /// True for the five-card Omaha variants.
        /// </summary>
        public static bool IsFiveCardOmaha(GameCode code)
            => code == GameCode.FiveCardOmaha || code == GameCode.FiveCardOmahaSng
               || code == GameCode.FiveCardOmahaMtt || code == GameCode.FiveCardOmahaHiLoMtt;
    }
}
