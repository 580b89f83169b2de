using ProtoBuf;

namespace DealerInfoMessages
{
    /// <summary>
    /// A seat taking part in the hand and its starting stack in hundredths.
    /// </summary>
    [ProtoContract]
    internal class SeatStack
    {
        [ProtoMember(1)]
        public int SeatId { get; set; }

        [ProtoMember(2)]
        public long Stack { get; set; }
    }
}
