// Stand-in for the HandHistories library (third-party, not served): written from this project's callers.
namespace HandHistories.Objects.GameDescription
{
    /// <summary>A tournament buy-in split into prize pool, rake and knockout (bounty) parts.</summary>
    public class Buyin
    {
        public decimal PrizePoolValue { get; set; }

        public decimal Rake { get; set; }

        public decimal KnockoutValue { get; set; }

        /// <summary>The knockout part counts only for a knockout tournament. Currency has the single value All, so it is not kept.</summary>
        public static Buyin FromBuyinRake(decimal prizePoolValue, decimal rake, Currency currency, bool isKnockout, decimal knockoutValue)
        {
            return new Buyin {PrizePoolValue = prizePoolValue, Rake = rake, KnockoutValue = isKnockout ? knockoutValue : 0m};
        }
    }
}
