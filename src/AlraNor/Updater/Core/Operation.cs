/*
 * Pairs an operation's current status with an optional callback, which OperationScope invokes when
 * it sets a new status.
 */
using System;

namespace AlraNor.Updater.Core
{
    public class Operation
    {
        public OperationStatus OperationStatus { get; set; }

        public Action<OperationStatus> OnOperationChanged { get; set; }
        
        public Operation(Action<OperationStatus> onOperationChanged)
        {
            OnOperationChanged = onOperationChanged;
        }
    }
}
