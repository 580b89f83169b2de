using Connection;
using ProtoBuf;

namespace ActionMessages
{
    /// <summary>
    /// ActionBRC: a player acted. Amount and RemainingStack are in hundredths.
    /// </summary>
    [ProtoContract]
    internal class ActionBroadcast
    {
        [ProtoMember(1)]
        public int SeatId { get; set; }

        [ProtoMember(2)]
        public SourceActionType ActionType { get; set; }

        [ProtoMember(3)]
        public long Amount { get; set; }

        [ProtoMember(4)]
        public long RemainingStack { get; set; }
    }
}
