using ProtoBuf;

namespace RoomModels
{
    /// <summary>
    /// Money and start of a tournament; amounts in hundredths, StartTime in Unix seconds.
    /// </summary>
    [ProtoContract]
    internal class TournamentInfo
    {
        [ProtoMember(1)]
        public long BuyIn { get; set; }

        [ProtoMember(2)]
        public long Bounty { get; set; }

        [ProtoMember(3)]
        public long Rebuy { get; set; }

        [ProtoMember(4)]
        public long StartTime { get; set; }
    }
}
