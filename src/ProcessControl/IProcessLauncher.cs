using System.Diagnostics;

namespace ProcessControl
{
    /// <summary>
    /// Finds the local process a captured packet belongs to.
    /// </summary>
    internal interface IProcessLauncher
    {
        /// <summary>
        /// Returns the process that owns the packet's local TCP endpoint, or null if none is found.
        /// </summary>
        Process Launch(NetworkPackets.UdpPacket packet);
    }
}
