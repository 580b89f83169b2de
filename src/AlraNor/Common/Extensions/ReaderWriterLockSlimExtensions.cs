using System;
using System.Threading;

namespace AlraNor.Common.Extensions
{
    /// <summary>
    /// Read and write locks held for the length of a using block.
    /// </summary>
    internal static class ReaderWriterLockSlimExtensions
    {
        public static IDisposable Read(this ReaderWriterLockSlim sync)
        {
            // Held once this returns. The lock is thread-bound, so the scope must be disposed on
            // the same thread, never after an await that may resume elsewhere.
            sync.EnterReadLock();
            return new Scope(sync.ExitReadLock);
        }

        public static IDisposable Write(this ReaderWriterLockSlim sync)
        {
            sync.EnterWriteLock();
            return new Scope(sync.ExitWriteLock);
        }

        private sealed class Scope : IDisposable
        {
            private Action exit;

            public Scope(Action exit)
            {
                this.exit = exit;
            }

            public void Dispose()
            {
                // Clearing exit makes a second Dispose do nothing instead of releasing the lock
                // twice.
                exit?.Invoke();
                exit = null;
            }
        }
    }
}
