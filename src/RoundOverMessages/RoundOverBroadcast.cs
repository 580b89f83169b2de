using ProtoBuf;

namespace RoundOverMessages
{
    /// <summary>
    /// RoundOverBRC: a street is over; Pots are the pots after it, in hundredths.
    /// </summary>
    [ProtoContract]
    internal class RoundOverBroadcast
    {
        [ProtoMember(1)]
        public long[] Pots { get; set; }
    }
}
