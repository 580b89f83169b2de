using System.Collections.Concurrent;

namespace BatchQueue
{
    /// <summary>
    /// A thread-safe first-in first-out queue of captured packets, filled by the capture threads
    /// and drained by one worker.
    /// </summary>
    internal class ThrottledQueue
    {
        private readonly ConcurrentQueue<NetworkPackets.UdpPacket> queue = new ConcurrentQueue<NetworkPackets.UdpPacket>();

        public void Enqueue(NetworkPackets.UdpPacket packet) => queue.Enqueue(packet);

        public bool TryDequeue(out NetworkPackets.UdpPacket packet) => queue.TryDequeue(out packet);

        public void Clear()
        {
            while (queue.TryDequeue(out _))
            {
            }
        }
    }
}
