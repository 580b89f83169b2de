using System;
using System.Diagnostics;
using System.Net;
using System.Runtime.InteropServices;
using ProcessControl;

namespace ProcessConnections
{
    /// <summary>
    /// Finds the process owning a packet's TCP connection in the system's IPv4 TCP table (IP helper
    /// API). Where there is no such API (off Windows) and for IPv6 connections it finds nothing.
    /// </summary>
    internal class ProcessResolver : IProcessLauncher
    {
        private const int AF_INET = 2;
        private const int TCP_TABLE_OWNER_PID_ALL = 5;
        private const int RowSize = 24;

        [DllImport("iphlpapi.dll", SetLastError = true)]
        private static extern uint GetExtendedTcpTable(IntPtr pTcpTable, ref int pdwSize, bool bOrder, int ulAf, int tableClass, uint reserved);

        public Process Launch(NetworkPackets.UdpPacket packet)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return null;
            }

            var pid = FindOwner(packet.Source, packet.GetDestination());
            if (pid == 0)
            {
                return null;
            }

            try
            {
                return Process.GetProcessById(pid);
            }
            catch (ArgumentException)
            {
                // The process has ended since the table was read.
                return null;
            }
        }

        /// <summary>
        /// Returns the id of the process whose connection has the two endpoints, local and remote
        /// either way round, or 0.
        /// </summary>
        private static int FindOwner(IPEndPoint a, IPEndPoint b)
        {
            var size = 0;
            GetExtendedTcpTable(IntPtr.Zero, ref size, false, AF_INET, TCP_TABLE_OWNER_PID_ALL, 0);
            var table = Marshal.AllocHGlobal(size);
            try
            {
                // A table that grew between the two calls fails here; the next packet asks again.
                if (GetExtendedTcpTable(table, ref size, false, AF_INET, TCP_TABLE_OWNER_PID_ALL, 0) != 0)
                {
                    return 0;
                }

                var count = Marshal.ReadInt32(table);
                for (var i = 0; i < count; i++)
                {
                    // MIB_TCPROW_OWNER_PID: state, local address, local port, remote address,
                    // remote port, owning pid; addresses and ports in network byte order.
                    var row = table + 4 + i * RowSize;
                    var local = ReadEndPoint(row, 4);
                    var remote = ReadEndPoint(row, 12);
                    if ((local.Equals(a) && remote.Equals(b)) || (local.Equals(b) && remote.Equals(a)))
                    {
                        return Marshal.ReadInt32(row, 20);
                    }
                }
                return 0;
            }
            finally
            {
                Marshal.FreeHGlobal(table);
            }
        }

        private static IPEndPoint ReadEndPoint(IntPtr row, int offset)
        {
            var address = new IPAddress((uint)Marshal.ReadInt32(row, offset));
            var port = (Marshal.ReadByte(row, offset + 4) << 8) | Marshal.ReadByte(row, offset + 5);
            return new IPEndPoint(address, port);
        }
    }
}
