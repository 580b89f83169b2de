using System;

namespace AlraNor.Licensing
{
    /// <summary>
    /// Result of the licence web service's asynchronous GetExpiryDate call.
    /// </summary>
    public class GetExpiryDateCompletedEventArgs : EventArgs
    {
    }
}
