using GameCodes;
using ProtoBuf;

namespace RoomModels
{
    /// <summary>
    /// Settings of a room shared by cash and tournament rooms. Amounts are in hundredths.
    /// </summary>
    [ProtoContract]
    [ProtoInclude(10, typeof(CashRoomConfig))]
    [ProtoInclude(11, typeof(TournamentRoomConfig))]
    internal abstract class RoomConfigBase
    {
        [ProtoMember(1)]
        public long Ante { get; set; }

        /// <summary>
        /// The blind level: the big blind; the small blind is half of it (TableState).
        /// </summary>
        [ProtoMember(2)]
        public long Blind { get; set; }

        /// <summary>
        /// Name the owner gave the table; empty when none (the wire drops empty strings).
        /// </summary>
        [ProtoMember(3)]
        public string CustomName { get; set; } = "";

        [ProtoMember(4)]
        public string DefaultName { get; set; }

        [ProtoMember(5)]
        public GameCode GameCode { get; set; }

        [ProtoMember(6)]
        public int MaxSeats { get; set; }

        [ProtoMember(7)]
        public bool Omaha { get; set; }

        public long GetBlind() => Blind;

        public string GetCustomName() => CustomName;

        public string GetDefaultName() => DefaultName;

        public GameCode GetGameCode() => GameCode;

        public int GetMaxSeats() => MaxSeats;

        public bool IsOmaha() => Omaha;
    }
}
