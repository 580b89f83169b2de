using CardModels;
using ProtoBuf;

namespace HandCardMessages
{
    /// <summary>
    /// HandCardRSP: the hero's hole cards.
    /// Cards: low nibble the rank (2..14, ace 14), bits 8-11 the suit (1..4); 0 is no card.
    /// </summary>
    [ProtoContract]
    internal class HandCardResponse : ICardHolder
    {
        [ProtoMember(1)]
        public int Card1 { get; set; }

        [ProtoMember(2)]
        public int Card2 { get; set; }

        [ProtoMember(3)]
        public int Card3 { get; set; }

        [ProtoMember(4)]
        public int Card4 { get; set; }

        [ProtoMember(5)]
        public int Card5 { get; set; }

        public int GetCard1() => Card1;

        public int GetCard2() => Card2;

        public int GetCard3() => Card3;

        public int GetCard4() => Card4;

        public int GetCard5() => Card5;
    }
}
