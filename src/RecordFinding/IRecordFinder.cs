using System.Collections.Generic;

namespace RecordFinding
{
    /// <summary>
    /// Finds the records a captured packet holds.
    /// </summary>
    internal interface IRecordFinder<T>
    {
        /// <summary>
        /// True when the packet holds at least one record; records lists them in order.
        /// </summary>
        bool FindRecords(NetworkPackets.UdpPacket packet, out IEnumerable<T> records);
    }
}
