namespace DeviceDiscovery
{
    /// <summary>
    /// The emulator monitor, one of the workers the feed runs.
    /// </summary>
    internal interface IEmulatorMonitor : ServiceContracts.IBackgroundService
    {
    }
}
