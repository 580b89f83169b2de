using PotTypes;
using ProtoBuf;
using RoomModels;

namespace EnterRoomMessages
{
    /// <summary>
    /// EnterRoomRSP: the room entered, with the config of its kind (cash or tournament).
    /// </summary>
    [ProtoContract]
    internal class EnterRoomResponse
    {
        [ProtoMember(1)]
        public PotType RoomPotType { get; set; }

        [ProtoMember(2)]
        public RoomInfo RoomInfo { get; set; }

        [ProtoMember(3)]
        public RoomState RoomState { get; set; }

        [ProtoMember(4)]
        public CashRoomConfig CashConfig { get; set; }

        [ProtoMember(5)]
        public TournamentRoomConfig TournamentConfig { get; set; }

        [ProtoMember(6)]
        public TournamentInfo TournamentInfo { get; set; }
    }
}
