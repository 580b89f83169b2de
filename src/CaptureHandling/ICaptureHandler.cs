namespace CaptureHandling
{
    /// <summary>
    /// The packet filter that turns the client's traffic into hands.
    /// </summary>
    internal interface ICaptureHandler : PacketFiltering.IPacketFilter
    {
    }
}
