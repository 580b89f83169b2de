using ProtoBuf;

namespace Snapshots
{
    /// <summary>
    /// One win: the seat, the pot number (Round) and the amount won in hundredths (StartedAtTicks).
    /// </summary>
    [ProtoContract]
    internal class SnapshotRecord
    {
        [ProtoMember(1)]
        public int Seat { get; set; }

        [ProtoMember(2)]
        public int Round { get; set; }

        [ProtoMember(3)]
        public long StartedAtTicks { get; set; }
    }
}
