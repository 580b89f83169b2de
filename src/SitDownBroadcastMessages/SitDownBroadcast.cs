using ProtoBuf;
using UserModels;

namespace SitDownBroadcastMessages
{
    /// <summary>
    /// SitDownBRC: a user sat down on a seat.
    /// </summary>
    [ProtoContract]
    internal class SitDownBroadcast
    {
        [ProtoMember(1)]
        public int SeatId { get; set; }

        [ProtoMember(2)]
        public UserBrief User { get; set; }
    }
}
