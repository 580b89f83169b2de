using SharpPcap;

namespace PacketCapture
{
    /// <summary>
    /// An opened capture device with its running flag and its packet (error) counter.
    /// </summary>
    internal class CaptureSession
    {
        private readonly ICaptureDevice device;
        private volatile bool running;
        private int packetCount;

        public CaptureSession(ICaptureDevice device)
        {
            this.device = device;
        }

        public ICaptureDevice GetDevice() => device;

        public int GetPacketCount() => packetCount;

        public void SetPacketCount(int count) => packetCount = count;

        public bool IsRunning() => running;

        public void SetRunning(bool value) => running = value;
    }
}
