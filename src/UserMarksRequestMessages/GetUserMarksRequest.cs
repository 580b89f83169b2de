using ProtoBuf;

namespace UserMarksRequestMessages
{
    /// <summary>
    /// GetUserMarksREQ: sent by the hero's client, so UserId is the hero.
    /// </summary>
    [ProtoContract]
    internal class GetUserMarksRequest
    {
        [ProtoMember(1)]
        public long UserId { get; set; }
    }
}
