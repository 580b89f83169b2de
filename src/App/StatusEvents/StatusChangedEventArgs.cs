/*
 * Immutable event data carrying only an operation status. It is set once through the constructor's
 * call to the private setter and read back with GetStatus.
 */
using System;

using AlraNor.Updater.Core;

namespace App.StatusEvents
{
    internal class StatusChangedEventArgs : EventArgs
    {
        private OperationStatus status;

        public StatusChangedEventArgs(OperationStatus status)
        {
            SetStatus(status);
        }

        public OperationStatus GetStatus()
        {
            return status;
        }

        private void SetStatus(OperationStatus value)
        {
            status = value;
        }
    }
}
