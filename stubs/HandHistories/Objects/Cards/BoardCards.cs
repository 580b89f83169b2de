// Stand-in for the HandHistories library (third-party, not served): written from this project's callers.
using System.Collections.Generic;

namespace HandHistories.Objects.Cards
{
    /// <summary>The community cards; the street follows from how many there are.</summary>
    public class BoardCards : List<Card>
    {
        /// <summary>Preflop below 3 cards, then Flop, Turn and River at 3, 4 and 5.</summary>
        public Street Street
        {
            get { return Count >= 5 ? Street.River : Count == 4 ? Street.Turn : Count == 3 ? Street.Flop : Street.Preflop; }
        }

        public static BoardCards FromCards(Card[] cards)
        {
            var board = new BoardCards();
            board.AddRange(cards);
            return board;
        }

        public string ToString(string separator)
        {
            return string.Join(separator, this);
        }
    }
}
