using ProtoBuf;
using RoundModels;

namespace RoundStartMessages
{
    /// <summary>
    /// RoundStartBRC: a street starts; Cards are the board cards it deals.
    /// Cards: low nibble the rank (2..14, ace 14), bits 8-11 the suit (1..4); 0 is no card.
    /// </summary>
    [ProtoContract]
    internal class RoundStartBroadcast
    {
        [ProtoMember(1)]
        public RoundStreet Round { get; set; }

        [ProtoMember(2)]
        public int[] Cards { get; set; }
    }
}
