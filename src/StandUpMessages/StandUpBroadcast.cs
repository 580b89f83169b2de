using ProtoBuf;

namespace StandUpMessages
{
    /// <summary>
    /// StandUpBRC: the user on a seat stood up.
    /// </summary>
    [ProtoContract]
    internal class StandUpBroadcast
    {
        [ProtoMember(1)]
        public int SeatId { get; set; }
    }
}
