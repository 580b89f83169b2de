using ProtoBuf;

namespace ProtoHandWrapping
{
    /// <summary>
    /// RunItMultiTimesResultBRC: the result of running the board more than once.
    /// </summary>
    [ProtoContract]
    internal class ProtoHandContainer
    {
        [ProtoMember(1)]
        public ProtoHistory History { get; set; }
    }
}
