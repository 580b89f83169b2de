using ProtoBuf;
using UserModels;

namespace UserInfoMessages
{
    /// <summary>
    /// SelUserInfoRSP: the hero's own user.
    /// </summary>
    [ProtoContract]
    internal class SelUserInfoResponse
    {
        [ProtoMember(1)]
        public UserBrief User { get; set; }
    }
}
