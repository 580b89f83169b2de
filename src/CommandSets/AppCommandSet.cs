using System.Net;
using System.Net.Sockets;
using System.Text;
using Commands;
using UdpChannels;

namespace CommandSets
{
    /// <summary>
    /// Sends each message as one UTF-8 datagram from the configured local host and port to the
    /// configured remote host and port.
    /// </summary>
    internal class AppCommandSet : ICommandSet
    {
        private readonly object sync = new object();
        private UdpChannelSettings settings;
        private UdpClient client;

        public void Configure(UdpChannelSettings channelSettings)
        {
            lock (sync)
            {
                settings = channelSettings;
            }
        }

        public void Close()
        {
            lock (sync)
            {
                client?.Close();
                client = null;
            }
        }

        /// <summary>
        /// Settings that name no valid address or port throw here when a message is sent, and the
        /// caller logs it.
        /// </summary>
        public void Send(string message)
        {
            lock (sync)
            {
                if (client == null)
                {
                    client = new UdpClient(new IPEndPoint(IPAddress.Parse(settings.GetHost()), int.Parse(settings.GetPort())));
                }

                var data = Encoding.UTF8.GetBytes(message);
                client.Send(data, data.Length, settings.GetRemoteHost(), int.Parse(settings.GetRemotePort()));
            }
        }

        public void Reset() => Close();
    }
}
