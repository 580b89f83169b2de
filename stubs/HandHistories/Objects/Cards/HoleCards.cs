// Stand-in for the HandHistories library (third-party, not served): written from this project's callers.
using System.Collections.Generic;
using System.Linq;

namespace HandHistories.Objects.Cards
{
    /// <summary>The cards dealt to one player.</summary>
    public class HoleCards : List<Card>
    {
        /// <summary>The cards belong to the Player that holds them; the name is not kept.</summary>
        public static HoleCards FromCards(string playerName, Card[] cards)
        {
            var holeCards = new HoleCards();
            holeCards.AddRange(cards);
            return holeCards;
        }

        /// <summary>The first count cards (all without a count) joined by the separator.</summary>
        public string ToString(string separator, int? count)
        {
            return string.Join(separator, this.Take(count ?? Count));
        }
    }
}
