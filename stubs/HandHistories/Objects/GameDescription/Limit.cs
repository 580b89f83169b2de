// Stand-in for the HandHistories library (third-party, not served): written from this project's callers.
namespace HandHistories.Objects.GameDescription
{
    /// <summary>The stakes of a hand.</summary>
    public class Limit
    {
        public decimal SmallBlind { get; set; }

        public decimal BigBlind { get; set; }

        public decimal Ante { get; set; }

        /// <summary>The ante counts only on an ante table. Currency has the single value All, so it is not kept.</summary>
        public static Limit FromSmallBlindBigBlind(decimal smallBlind, decimal bigBlind, Currency currency, bool isAnteTable, decimal anteAmount)
        {
            return new Limit {SmallBlind = smallBlind, BigBlind = bigBlind, Ante = isAnteTable ? anteAmount : 0m};
        }
    }
}
