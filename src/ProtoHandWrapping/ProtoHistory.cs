using ProtoBuf;

namespace ProtoHandWrapping
{
    /// <summary>
    /// The boards of a hand run more than once.
    /// </summary>
    [ProtoContract]
    internal class ProtoHistory
    {
        /// <summary>
        /// The missing board cards of every run, back to back, one block per run.
        /// </summary>
        [ProtoMember(1)]
        public int[] CommunityCards { get; set; }
    }
}
