using SearchModels;

namespace PacketReading
{
    /// <summary>
    /// The package reader registered in the container; nothing resolves it.
    /// </summary>
    internal class PackageReader : IPacketReader<PackageEnvelope>
    {
    }
}
