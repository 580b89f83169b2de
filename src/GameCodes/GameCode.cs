namespace GameCodes
{
    /// <summary>
    /// Game variant of a room. 0 (unnamed) is the plain game: hold'em, or four-card Omaha when
    /// the room config says Omaha.
    /// </summary>
    internal enum GameCode
    {
        ShortDeck = 1,
        FiveCardOmaha = 2,
        FiveCardOmahaSng = 3,
        FiveCardOmahaMtt = 4,
        FiveCardOmahaHiLoMtt = 5
    }
}
