using ProtoBuf;

namespace Snapshots
{
    /// <summary>
    /// One win: the seat, the pot number and the amount won in hundredths.
    /// </summary>
    [ProtoContract]
    internal class SnapshotRecord
    {
        [ProtoMember(1)]
        public int Seat { get; set; }

        [ProtoMember(2)]
        public int PotNumber { get; set; }

        [ProtoMember(3)]
        public long Amount { get; set; }
    }
}
