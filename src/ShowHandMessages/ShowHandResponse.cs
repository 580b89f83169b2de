using ProtoBuf;
using ShowMyCardMessages;

namespace ShowHandMessages
{
    /// <summary>
    /// ShowHandRSP: the hands shown at showdown, each a seat with its cards as ShowMyCardBRC carries
    /// them.
    /// </summary>
    [ProtoContract]
    internal class ShowHandResponse
    {
        [ProtoMember(1)]
        public ShowMyCardBroadcast[] Hands { get; set; }
    }
}
