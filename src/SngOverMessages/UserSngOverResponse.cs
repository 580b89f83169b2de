using ProtoBuf;

namespace SngOverMessages
{
    /// <summary>
    /// UserSngOverRSP: the hero's finish position and reward.
    /// </summary>
    [ProtoContract]
    internal class UserSngOverResponse
    {
        [ProtoMember(1)]
        public int Rank { get; set; }

        [ProtoMember(2)]
        public SngReward Reward { get; set; }
    }
}
