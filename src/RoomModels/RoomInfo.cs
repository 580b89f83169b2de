using ProtoBuf;

namespace RoomModels
{
    /// <summary>
    /// A room and its seats.
    /// </summary>
    [ProtoContract]
    internal class RoomInfo
    {
        [ProtoMember(1)]
        public long RoomId { get; set; }

        [ProtoMember(2)]
        public SeatInfo[] Seats { get; set; }
    }
}
