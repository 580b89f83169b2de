namespace Launching
{
    /// <summary>
    /// The registered InstanceLauncher; it keeps the interval it is given.
    /// </summary>
    internal class ClientLauncher : InstanceLauncher
    {
        private int interval;

        public void SetInterval(int interval)
        {
            this.interval = interval;
        }
    }
}
