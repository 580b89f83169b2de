/*
 * Immutable event data carrying a progress percentage and the operation status it belongs to. The
 * constructor fixes both through private setters. The percent is stored as given, with no range
 * check.
 */
using System;

using AlraNor.Updater.Core;

namespace App.ProgressEvents
{
    internal class OperationProgressEventArgs : EventArgs
    {
        private int percent;

        private OperationStatus status;

        public OperationProgressEventArgs(int percent, OperationStatus status)
        {
            SetPercent(percent);
            SetStatus(status);
        }

        public int GetPercent()
        {
            return percent;
        }

        private void SetPercent(int value)
        {
            percent = value;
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
