using System.Collections.Generic;
using System.IO;
using AlraNor.Importers.PPPoker.Model;
using NetworkPackets;
using ProtoBuf;
using SearchModels;
using RecordFinding;

namespace PbPacketParsing
{
    /// <summary>
    /// Reads the client's frames from a captured payload. A frame is (integers big-endian):
    /// <code>
    /// bytes 0-1   magic 0x50 0x50 ("PP")
    /// bytes 2-5   body length N (int32)
    /// bytes 6-7   package type (uint16, the PackageType value)
    /// bytes 8..   body: N bytes, a protobuf PackageEnvelope whose Body holds the message
    /// </code>
    /// A payload may hold several frames back to back. Bytes that do not start a frame are
    /// skipped, and a frame cut off by the end of the payload is dropped. The header's package
    /// type replaces the envelope's; CapturedAt and Sequence come from the captured packet.
    /// </summary>
    internal class PbPacketParser : IRecordFinder<PackageEnvelope>
    {
        private const int HeaderLength = 8;
        private const byte Magic = 0x50;

        public bool FindRecords(UdpPacket packet, out IEnumerable<PackageEnvelope> records)
        {
            var payload = packet.GetPayload();
            var found = new List<PackageEnvelope>();
            var offset = 0;
            while (payload.Length - offset >= HeaderLength)
            {
                if (payload[offset] != Magic || payload[offset + 1] != Magic)
                {
                    offset++;
                    continue;
                }
                var length = ReadLength(payload, offset);
                if (length < 0 || length > payload.Length - offset - HeaderLength) break;
                var envelope = Serializer.Deserialize<PackageEnvelope>(new MemoryStream(payload, offset + HeaderLength, length));
                envelope.PackageType = (PackageType)(payload[offset + 6] << 8 | payload[offset + 7]);
                envelope.CapturedAt = packet.GetTimestamp();
                envelope.Sequence = packet.GetSequence();
                found.Add(envelope);
                offset += HeaderLength + length;
            }
            records = found;
            return found.Count > 0;
        }

        public bool StartsWithHeader(byte[] payload) => payload.Length >= HeaderLength && payload[0] == Magic && payload[1] == Magic;

        /// <summary>
        /// Length of the frame at the start of the payload, header included.
        /// </summary>
        public int GetFrameLength(byte[] payload) => HeaderLength + ReadLength(payload, 0);

        private static int ReadLength(byte[] payload, int offset)
            => payload[offset + 2] << 24 | payload[offset + 3] << 16 | payload[offset + 4] << 8 | payload[offset + 5];
    }
}
