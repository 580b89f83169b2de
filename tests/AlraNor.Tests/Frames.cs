using System;
using System.IO;
using System.Linq;
using System.Net;
using AlraNor.Importers.PPPoker.Model;
using NetworkPackets;
using ProtoBuf;
using SearchModels;

namespace AlraNor.Tests
{
    /// <summary>
    /// Builds client frames as PbPacketParser reads them: magic 0x50 0x50, body length (int32
    /// big-endian), package type (uint16 big-endian), then a PackageEnvelope whose Body holds the
    /// message. Every frame has the same client and room.
    /// </summary>
    internal static class Frames
    {
        public static readonly DateTime Time = new DateTime(2024, 3, 5, 12, 0, 0, DateTimeKind.Utc);

        public static byte[] Frame(PackageType type, object message)
        {
            var body = Proto(new PackageEnvelope { ClientId = 77, RoomId = 4242, Timestamp = Time, Body = Proto(message) });
            var n = body.Length;
            var header = new byte[] { 0x50, 0x50, (byte)(n >> 24), (byte)(n >> 16), (byte)(n >> 8), (byte)n, (byte)((int)type >> 8), (byte)type };
            return header.Concat(body).ToArray();
        }

        /// <summary>One captured packet carrying the frames back to back, between loopback endpoints.</summary>
        public static UdpPacket Packet(params byte[][] frames)
        {
            var packet = new UdpPacket { Source = new IPEndPoint(IPAddress.Loopback, 40000) };
            packet.SetDestination(new IPEndPoint(IPAddress.Loopback, 40001));
            packet.SetTimestamp(Time);
            packet.SetPayload(frames.SelectMany(f => f).ToArray());
            return packet;
        }

        private static byte[] Proto(object message)
        {
            using (var stream = new MemoryStream())
            {
                if (message != null)
                {
                    Serializer.NonGeneric.Serialize(stream, message);
                }

                return stream.ToArray();
            }
        }
    }
}
