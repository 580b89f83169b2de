using ProtoBuf;

namespace DealerInfoMessages
{
    /// <summary>
    /// DealerInfoRSP: starts a hand. HandCode is "yyyyMMdd-x-number-y"; seats are 0-based.
    /// </summary>
    [ProtoContract]
    internal class DealerInfoResponse
    {
        [ProtoMember(1)]
        public string HandCode { get; set; }

        [ProtoMember(2)]
        public int DealerSeat { get; set; }

        [ProtoMember(3)]
        public int SmallBlindSeat { get; set; }

        [ProtoMember(4)]
        public int BigBlindSeat { get; set; }

        [ProtoMember(5)]
        public SeatStack[] SeatStacks { get; set; }
    }
}
