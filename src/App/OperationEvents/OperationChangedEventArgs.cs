/*
 * Immutable event data pairing a message with an operation status. The private setters are called
 * only from the constructor, so handlers can read both values through the getters but cannot
 * change them.
 */
using System;

using AlraNor.Updater.Core;

namespace App.OperationEvents
{
    internal class OperationChangedEventArgs : EventArgs
    {
        private string message;

        private OperationStatus status;
        
        public OperationChangedEventArgs(string message, OperationStatus status)
        {
            SetMessage(message);
            SetStatus(status);
        }

        public string GetMessage()
        {
            return message;
        }

        private void SetMessage(string value)
        {
            message = value;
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
