using PacketDotNet;

namespace PacketFiltering
{
    /// <summary>
    /// Receives the captured TCP payloads it matches, while it is running.
    /// </summary>
    internal interface IPacketFilter
    {
        bool IsRunning { get; }

        bool Matches(TcpPacket packet, IPPacket ipPacket);

        void Save(NetworkPackets.UdpPacket packet);
    }
}
