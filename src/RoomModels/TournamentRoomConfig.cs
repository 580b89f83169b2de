using ProtoBuf;

namespace RoomModels
{
    /// <summary>
    /// Settings of a tournament room.
    /// </summary>
    [ProtoContract]
    internal class TournamentRoomConfig : RoomConfigBase
    {
        [ProtoMember(1)]
        public string TournamentId { get; set; }

        [ProtoMember(2)]
        public string TournamentName { get; set; }
    }
}
