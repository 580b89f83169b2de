namespace PacketDirections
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
