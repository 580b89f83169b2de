namespace Sessions
{
    /// <summary>
    /// A capture session that hands matching packets to the filters attached to it.
    /// </summary>
    internal interface ISession
    {
        void Attach<T>() where T : PacketFiltering.IPacketFilter;
    }
}
