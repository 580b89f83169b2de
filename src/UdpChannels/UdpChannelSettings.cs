namespace UdpChannels
{
    /// <summary>
    /// Settings of the UDP channel that packet messages are sent on: the local host and port it
    /// sends from and the remote host and port it sends to, plus a folder and a buffer size.
    /// </summary>
    internal class UdpChannelSettings
    {
        private string host;
        private string port;
        private string remoteHost;
        private string remotePort;
        private string path;
        private int bufferSize;

        public string GetHost() => host;

        public void SetHost(string value) => host = value;

        public string GetPort() => port;

        public void SetPort(string value) => port = value;

        public string GetRemoteHost() => remoteHost;

        public void SetRemoteHost(string value) => remoteHost = value;

        public string GetRemotePort() => remotePort;

        public void SetRemotePort(string value) => remotePort = value;

        public void SetPath(string value) => path = value;

        public void SetBufferSize(int value) => bufferSize = value;
    }
}
