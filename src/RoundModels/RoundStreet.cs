namespace RoundModels
{
    /// <summary>
    /// The street a RoundStartBRC deals.
    /// </summary>
    internal enum RoundStreet
    {
        Preflop = 1,
        Flop = 2,
        Turn = 3,
        River = 4
    }
}
