using System;

namespace AlraNor.Licensing
{
    /// <summary>
    /// Result of the licence web service's asynchronous Dispatch call.
    /// </summary>
    public class DispatchCompletedEventArgs : EventArgs
    {
    }
}
