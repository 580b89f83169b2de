using ProtoBuf;
using RoomModels;

namespace ChangeTableMessages
{
    /// <summary>
    /// ChangeTableRSP: the seats of the table after a change.
    /// </summary>
    [ProtoContract]
    internal class ChangeTableResponse
    {
        [ProtoMember(1)]
        public RoomInfo RoomInfo { get; set; }
    }
}
