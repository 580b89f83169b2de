namespace PacketReading
{
    /// <summary>
    /// A reader of packages of type T.
    /// </summary>
    internal interface IPacketReader<T>
    {
    }
}
