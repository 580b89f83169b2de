using ProtoBuf;

namespace ShowHandMessages
{
    /// <summary>
    /// ShowHandRSP: the hands shown at showdown.
    /// </summary>
    [ProtoContract]
    internal class ShowHandResponse
    {
        [ProtoMember(1)]
        public ShownHand[] Hands { get; set; }
    }
}
