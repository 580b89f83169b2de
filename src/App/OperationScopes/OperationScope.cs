/*
 * Sets an operation's status for the span of a using block. The constructor assigns the status and
 * notifies the callback if one is set. Dispose resets the status to None without invoking the
 * callback.
 */
using System;

using AlraNor.Updater.Core;

namespace App.OperationScopes
{
    internal class OperationScope : IDisposable
    {
        private readonly Operation Operation;

        public OperationScope(Operation operation, OperationStatus status)
        {
            Operation = operation;
            Operation.OperationStatus = status;

            if (Operation.OnOperationChanged != null)
            {
                Operation.OnOperationChanged(status);
            }
        }

        public void Dispose()
        {
            Operation.OperationStatus = OperationStatus.None;
        }
    }
}
