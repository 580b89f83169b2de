using PacketDotNet;

namespace PacketExtensions
{
    /// <summary>
    /// Helpers for PacketDotNet packets.
    /// </summary>
    internal static class PacketExtractor
    {
        /// <summary>
        /// Returns the packet of type T in the packet or its payloads, or null if there is none.
        /// </summary>
        public static T ExtractPacket<T>(Packet packet) where T : Packet => packet.Extract<T>();
    }
}
