using ProtoBuf;

namespace UserMarksResponseMessages
{
    /// <summary>
    /// GetUserMarksRSP: UserId is the hero.
    /// </summary>
    [ProtoContract]
    internal class GetUserMarksResponse
    {
        [ProtoMember(1)]
        public long UserId { get; set; }
    }
}
