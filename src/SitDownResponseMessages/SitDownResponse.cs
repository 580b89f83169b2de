using ProtoBuf;

namespace SitDownResponseMessages
{
    /// <summary>
    /// SitDownRSP: the seat the hero sat down on.
    /// </summary>
    [ProtoContract]
    internal class SitDownResponse
    {
        [ProtoMember(1)]
        public int SeatId { get; set; }
    }
}
