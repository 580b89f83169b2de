// Stand-in for the HandHistories library (third-party, not served): written from this project's callers.
namespace HandHistories.Objects.Cards
{
    /// <summary>
    /// One playing card. Its int value is suit * 13 + rank, with ranks 2..A as 0..12 and suits
    /// clubs, diamonds, hearts, spades as 0..3.
    /// </summary>
    public class Card
    {
        private const string Ranks = "23456789TJQKA";
        private const string Suits = "cdhs";

        private Card(char rank, char suit)
        {
            Rank = rank.ToString();
            Suit = suit.ToString();
        }

        /// <summary>Rank character: 2..9, T, J, Q, K or A.</summary>
        public string Rank { get; }

        /// <summary>Suit character: c, d, h or s.</summary>
        public string Suit { get; }

        /// <summary>Example: 12 gives "Ac", 21 gives "Td". Values outside 0..51 throw.</summary>
        public static Card GetCardFromIntValue(int value)
        {
            return new Card(Ranks[value % 13], Suits[value / 13]);
        }

        public override string ToString()
        {
            return Rank + Suit;
        }
    }
}
