using System;
using AlraNor.Importers.PPPoker.Model;
using ProtoBuf;
using PacketDirections;

namespace SearchModels
{
    /// <summary>
    /// One package of the client: the routing fields its frame carries and the protobuf message in
    /// Body. PbPacketParser reads it from a frame, HandCaptureService passes it on serialized.
    /// Level240 writes the times as protobuf Timestamps, which read back as UTC.
    /// </summary>
    [ProtoContract]
    [CompatibilityLevel(CompatibilityLevel.Level240)]
    internal class PackageEnvelope
    {
        [ProtoMember(1)]
        public PackageType PackageType { get; set; }

        [ProtoMember(2)]
        public PacketDirection Direction { get; set; }

        /// <summary>
        /// The logged-in client; with RoomId it keys a table (PlayerKey).
        /// </summary>
        [ProtoMember(3)]
        public long ClientId { get; set; }

        [ProtoMember(4)]
        public long ConnectionId { get; set; }

        [ProtoMember(5)]
        public long RoomId { get; set; }

        [ProtoMember(6)]
        public int TableId { get; set; }

        [ProtoMember(7)]
        public int Seat { get; set; }

        /// <summary>
        /// TCP sequence number of the captured packet (set by PbPacketParser).
        /// </summary>
        [ProtoMember(8)]
        public long Sequence { get; set; }

        /// <summary>
        /// Time the package was sent (UTC on the wire); a hand is dated by its DealerInfoRSP.
        /// </summary>
        [ProtoMember(9)]
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Capture time of the packet (set by PbPacketParser).
        /// </summary>
        [ProtoMember(10)]
        public DateTime CapturedAt { get; set; }

        [ProtoMember(11)]
        public int ProcessId { get; set; }

        [ProtoMember(12)]
        public int WindowHandle { get; set; }

        [ProtoMember(13)]
        public byte[] Body { get; set; }

        /// <summary>
        /// The window the package was matched to: the same value as WindowHandle.
        /// </summary>
        public int Handle => WindowHandle;
    }
}
