using System;

namespace AlraNor.Licensing
{
    /// <summary>
    /// Result of the licence web service's asynchronous RegisterTrial call.
    /// </summary>
    public class RegisterTrialCompletedEventArgs : EventArgs
    {
    }
}
