using ProtoBuf;

namespace BlindStatusMessages
{
    /// <summary>
    /// BlindStatusBRC: new blind level (the big blind) and ante, in hundredths.
    /// </summary>
    [ProtoContract]
    internal class BlindStatusBroadcast
    {
        [ProtoMember(1)]
        public long Blind { get; set; }

        [ProtoMember(2)]
        public long Ante { get; set; }
    }
}
