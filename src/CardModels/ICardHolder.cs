namespace CardModels
{
    /// <summary>
    /// A message holding up to five cards; a card value of 0 is no card.
    /// </summary>
    internal interface ICardHolder
    {
        int GetCard1();

        int GetCard2();

        int GetCard3();

        int GetCard4();

        int GetCard5();
    }
}
