// Stand-in for DeployLX Licensing v5 (commercial, not served): the time limit monitor of a
// SecureLicense. The stand-in always refuses; a monitor exists only on a licence a test builds.
using System;

namespace DeployLX.Licensing.v5
{
    /// <summary>
    /// Reports how long a time-limited licence has left.
    /// </summary>
    public class TimeMonitor
    {
        internal TimeMonitor(TimeSpan timeRemaining)
        {
            this.TimeRemaining = timeRemaining;
        }

        public TimeSpan TimeRemaining { get; }
    }
}
