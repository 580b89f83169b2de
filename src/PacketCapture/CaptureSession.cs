using SharpPcap;

namespace PacketCapture
{
    /// <summary>
    /// An opened capture device with its running flag and its error counter.
    /// </summary>
    internal class CaptureSession
    {
        private readonly ICaptureDevice device;
        private volatile bool running;
        private int errorCount;

        public CaptureSession(ICaptureDevice device)
        {
            this.device = device;
        }

        public ICaptureDevice GetDevice() => device;

        public int GetErrorCount() => errorCount;

        public void SetErrorCount(int count) => errorCount = count;

        public bool IsRunning() => running;

        public void SetRunning(bool value) => running = value;
    }
}
