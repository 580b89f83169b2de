using System.Collections.Generic;

namespace ClientConnections
{
    /// <summary>
    /// The TCP ports of the poker client's connections; a packet from or to one of them is the
    /// client's traffic.
    /// </summary>
    internal static class ClientPorts
    {
        /// <summary>
        /// No file, setting or string id of the program names these numbers: this is a plain
        /// table, to be checked against the client's traffic.
        /// </summary>
        public static readonly HashSet<ushort> Values = new HashSet<ushort> { 4000 };
    }
}
