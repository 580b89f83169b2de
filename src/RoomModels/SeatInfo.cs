using ProtoBuf;
using UserModels;

namespace RoomModels
{
    /// <summary>
    /// A seat of a room (0-based) and the user on it, if any.
    /// </summary>
    [ProtoContract]
    internal class SeatInfo
    {
        [ProtoMember(1)]
        public int SeatId { get; set; }

        [ProtoMember(2)]
        public UserBrief User { get; set; }
    }
}
