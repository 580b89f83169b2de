using ProtoBuf;
using UserModels;

namespace RoomModels
{
    /// <summary>
    /// State of a room: its status (non-zero while running) and the users in it.
    /// </summary>
    [ProtoContract]
    internal class RoomState
    {
        [ProtoMember(1)]
        public int Status { get; set; }

        [ProtoMember(2)]
        public UserBrief[] Users { get; set; }
    }
}
