using SearchModels;

namespace KeyModels
{
    /// <summary>
    /// Key of a table as one client sees it: the client and the room. Equal keys are equal values.
    /// </summary>
    internal sealed class PlayerKey
    {
        private readonly long clientId;
        private readonly long roomId;

        private PlayerKey(long clientId, long roomId)
        {
            this.clientId = clientId;
            this.roomId = roomId;
        }

        public static PlayerKey FromRecord(PackageEnvelope record) => new PlayerKey(record.ClientId, record.RoomId);

        public override bool Equals(object obj) => obj is PlayerKey other && other.clientId == clientId && other.roomId == roomId;

        public override int GetHashCode() => clientId.GetHashCode() * 397 ^ roomId.GetHashCode();
    }
}
