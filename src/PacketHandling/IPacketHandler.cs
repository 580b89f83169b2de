namespace PacketHandling
{
    /// <summary>
    /// Marks a class that handles captured packets.
    /// </summary>
    internal interface IPacketHandler
    {
    }
}
