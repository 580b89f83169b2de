// Stand-in for DeployLX Licensing v5 (commercial, not served): SecureLicense. The stand-in always
// refuses: no program path creates a SecureLicense; only a test builds one through the internal
// constructor to exercise the program's licence-info rules.
using System;
using System.Collections.Generic;

namespace DeployLX.Licensing.v5
{
    /// <summary>
    /// A licence as the library hands it out after validation.
    /// </summary>
    public class SecureLicense
    {
        private readonly TimeMonitor timeMonitor;

        internal SecureLicense(string serialNumber, bool isTrial, TimeSpan timeRemaining, bool isActivation = false, bool isActivated = false)
        {
            this.SerialNumber = serialNumber;
            this.IsTrial = isTrial;
            this.IsActivation = isActivation;
            this.IsActivated = isActivated;
            this.Values = new Dictionary<string, string>();
            this.timeMonitor = new TimeMonitor(timeRemaining);
        }

        public string SerialNumber { get; }

        public bool IsTrial { get; }

        /// <summary>Whether the licence needs an activation.</summary>
        public bool IsActivation { get; }

        public bool IsActivated { get; }

        /// <summary>The licence's named values (limits and the like).</summary>
        public Dictionary<string, string> Values { get; }

        public TimeMonitor GetTimeMonitor()
        {
            return this.timeMonitor;
        }
    }
}
