using ProtoBuf;

namespace RoomModels
{
    /// <summary>
    /// Settings of a cash room.
    /// </summary>
    [ProtoContract]
    internal class CashRoomConfig : RoomConfigBase
    {
        [ProtoMember(1)]
        public bool IsPaused { get; set; }
    }
}
