using System;
using System.Threading;
using System.Threading.Tasks;
using BackgroundWorkers;

namespace DeviceDiscovery
{
    /// <summary>
    /// A worker that runs, with nothing to report (no part of the program reads emulator state),
    /// until it is stopped.
    /// </summary>
    internal class EmulatorMonitor : BackgroundWorkerBase, IEmulatorMonitor
    {
        public override string WorkerName() => "Emulator monitor";

        protected override void OnRun()
        {
            try
            {
                Task.Delay(Timeout.Infinite, cancellationSource.Token).Wait();
            }
            catch (AggregateException)
            {
                // The wait was cancelled by Stop.
            }
            RaiseStopped();
        }
    }
}
