using ProtoBuf;

namespace Snapshots
{
    /// <summary>
    /// WinnerRSP: the wins of the hand.
    /// </summary>
    [ProtoContract]
    internal class SnapshotBundle
    {
        [ProtoMember(1)]
        public SnapshotRecord[] Records { get; set; }
    }
}
