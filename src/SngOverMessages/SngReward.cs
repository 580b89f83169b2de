using ProtoBuf;

namespace SngOverMessages
{
    /// <summary>
    /// A tournament reward in hundredths.
    /// </summary>
    [ProtoContract]
    internal class SngReward
    {
        [ProtoMember(1)]
        public decimal Amount { get; set; }
    }
}
