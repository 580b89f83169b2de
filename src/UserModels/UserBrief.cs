using ProtoBuf;

namespace UserModels
{
    /// <summary>
    /// A user as the room messages name it.
    /// </summary>
    [ProtoContract]
    internal class UserBrief
    {
        [ProtoMember(1)]
        public long UserId { get; set; }

        [ProtoMember(2)]
        public string Name { get; set; }
    }
}
