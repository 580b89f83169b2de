namespace PotTypes
{
    /// <summary>
    /// Kind of a room. 0 (unnamed) is a cash room.
    /// </summary>
    internal enum PotType
    {
        Sng = 1,
        Mtt = 2,
        Unsupported = 3
    }
}
