// Stand-in for the licence web service's generated proxy: the event arguments of one of its
// asynchronous calls (type only; nothing raises them).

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
