namespace VRcY6CVE7cKgQx1xZ7U
{
    /// <summary>
    /// Which way a package travelled: from the server to the client or from the client out.
    /// </summary>
    internal enum PacketDirection
    {
        Incoming = 0,
        Outgoing = 1
    }
}
