/*
 * Runs a worker once on a thread-pool task. Start sets the running flag, makes a fresh
 * cancellation source and queues RunWorker, which calls the subclass's OnRun. Stop only logs and
 * cancels; the flag is cleared and Stopped handlers fire only in RaiseStopped. Logging checks read
 * settings from a store that the service locator supplies on first use.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using AlraNor.Common.Log;

namespace BackgroundWorkers
{
    internal abstract class BackgroundWorkerBase : IWorkerHost, IBackgroundWorker, IDisposable
    {
        protected bool isRunning;
        protected CancellationTokenSource cancellationSource;
        protected Lazy<ISettingsStore> settingsStore;

        private EventHandler stopped;

        public bool IsRunning => isRunning;

        public abstract string WorkerName();

        protected abstract void OnRun();

        protected ISettingsStore GetSettingsStore() => this.settingsStore.Value;
        /// <summary>
        /// A missing settings object counts as logging turned off rather than throwing.
        /// </summary>
        protected bool IsAdvancedLogging() => this.GetSettingsStore().GetSettings()?.IsAdvancedLoggingEnabled ?? false;
        protected bool IsExtraLogging() => this.GetSettingsStore().GetSettings()?.IsExtraLoggingEnabled ?? false;

        public void AddStoppedHandler(EventHandler handler)
        {
            EventHandler original;
            EventHandler current = this.stopped;
            do
            {
                original = current;
                EventHandler combined = (EventHandler)Delegate.Combine(original, handler);
                // Stores the combined delegate only if the field still holds the value that was
                // read; if another thread changed it, the loop retries with the newer value, so
                // concurrent adds are not lost.
                current = Interlocked.CompareExchange(ref this.stopped, combined, original);
            } while (current != original);
        }

        public void RemoveStoppedHandler(EventHandler handler)
        {
            EventHandler original;
            EventHandler current = this.stopped;
            do
            {
                original = current;
                // Uses the same retry loop as AddStoppedHandler; removing a handler that was never
                // added leaves the delegate as it was.
                EventHandler remaining = (EventHandler)Delegate.Remove(original, handler);
                current = Interlocked.CompareExchange(ref this.stopped, remaining, original);
            } while (current != original);
        }

        public virtual void Start()
        {
            // The running flag prevents a second run; it is set here, before the pool task
            // begins, so a second quick Start returns and a later Stop cancels the running
            // task's token. The task is not tied to the token, so a run that is stopped at once
            // still reports that it stopped.
            if (this.isRunning) return;
            this.isRunning = true;
            this.cancellationSource = new CancellationTokenSource();

            LogProvider.Log.Info(this, Localization.StringTable.GetString(31058) + this.WorkerName() + Localization.StringTable.GetString(31082)); Task.Run(RunWorker);
        }

        public virtual void Stop()
        {
            if (this.IsRunning) LogProvider.Log.Info(this, Localization.StringTable.GetString(31106) + this.WorkerName() + Localization.StringTable.GetString(31082));
            // With no earlier Start there is no source to cancel; the flag is left set either way,
            // so IsRunning stays true until RaiseStopped runs.
            if (this.cancellationSource != null) this.cancellationSource.Cancel();
        }

        protected void RaiseStopped()
        {
            // The flag is cleared before the handlers run, so a handler may call Start and get a
            // new run.
            this.isRunning = false; this.stopped?.Invoke(this, EventArgs.Empty);
            LogProvider.Log.Info(this, Localization.StringTable.GetString(31130) + this.WorkerName() + Localization.StringTable.GetString(31136));
        }

        private void RunWorker()
        {
            // A run that throws still reports that it stopped, so a later Start runs again.
            try { this.OnRun(); }
            catch (Exception e)
            {
                LogProvider.Log.Error(this, this.WorkerName(), e);
                // The check skips a second report when OnRun already called RaiseStopped before
                // throwing. On a normal return the base never calls it, so OnRun must call it for
                // the flag to clear.
                if (this.isRunning) this.RaiseStopped();
            }
        }

        #region IDisposable Support
        private bool disposed = false;

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // Managed cleanup in DisposeResources runs only from Dispose, not from the
                // finalizer, and at most once.
                if (disposing) this.DisposeResources();
                this.disposed = true;
            }
        }

        protected virtual void DisposeResources() { }
        #endregion

        #region Constructors
        ~BackgroundWorkerBase() { this.Dispose(false); }

        /// <summary>
        /// Constructing a worker does not touch the service locator; it is first needed when a
        /// logging check runs.
        /// </summary>
        protected BackgroundWorkerBase() { this.settingsStore = new Lazy<ISettingsStore>(() => ServiceLocator.Current.GetInstance<ISettingsStore>()); }
        #endregion
    }
}
