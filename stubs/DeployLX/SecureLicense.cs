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

        /// <summary>
        /// A trial licence: whatever a test builds here never counts as a paid, activated licence.
        /// </summary>
        internal SecureLicense(string serialNumber, TimeSpan timeRemaining)
        {
            this.SerialNumber = serialNumber;
            this.Values = new Dictionary<string, string>();
            this.timeMonitor = new TimeMonitor(timeRemaining);
        }

        public string SerialNumber { get; }

        public bool IsTrial => true;

        /// <summary>Whether the licence needs an activation.</summary>
        public bool IsActivation => false;

        public bool IsActivated => false;

        /// <summary>The licence's named values (limits and the like).</summary>
        public Dictionary<string, string> Values { get; }

        public TimeMonitor GetTimeMonitor()
        {
            return this.timeMonitor;
        }
    }
}
