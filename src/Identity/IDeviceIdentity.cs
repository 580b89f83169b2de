namespace Identity
{
    /// <summary>
    /// Marks a type that identifies this installation to the licence server.
    /// </summary>
    internal interface IDeviceIdentity
    {
    }
}
