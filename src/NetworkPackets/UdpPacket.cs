using System;
using System.Net;

namespace NetworkPackets
{
    /// <summary>
    /// A captured TCP payload with both endpoints, the capture time and the TCP sequence number.
    /// </summary>
    internal class UdpPacket
    {
        private byte[] payload;
        private IPEndPoint destination;
        private DateTime timestamp;
        private long sequence;

        public IPEndPoint Source { get; set; }

        public byte[] GetPayload() => payload;

        public void SetPayload(byte[] value) => payload = value;

        public IPEndPoint GetDestination() => destination;

        public void SetDestination(IPEndPoint value) => destination = value;

        public DateTime GetTimestamp() => timestamp;

        public void SetTimestamp(DateTime value) => timestamp = value;

        public long GetSequence() => sequence;

        public void SetSequence(long value) => sequence = value;

        /// <summary>
        /// Time, endpoints and sequence, with no character that a file name may not hold.
        /// </summary>
        public override string ToString()
            => $"{timestamp:yyyyMMdd_HHmmss_fff}_{Source}_{destination}_{sequence}".Replace(':', '_');
    }
}
