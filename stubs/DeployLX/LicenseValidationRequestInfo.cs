// Stand-in for DeployLX Licensing v5 (commercial, not served): the options of one validation
// request. The stand-in always refuses, whatever the options say.
using System.Collections.Generic;

namespace DeployLX.Licensing.v5
{
    /// <summary>
    /// Options passed to a licence validation.
    /// </summary>
    public class LicenseValidationRequestInfo
    {
        public LicenseValidationRequestInfo()
        {
            this.AdditionalServerProperties = new Dictionary<string, string>();
        }

        /// <summary>Extra values sent to the licence server.</summary>
        public Dictionary<string, string> AdditionalServerProperties { get; }

        public bool DisableCache { get; set; }

        public bool DisableTrials { get; set; }

        public bool DontShowForms { get; set; }

        public bool SaveExternalSerials { get; set; }

        public string[] SerialNumbers { get; set; }

        public bool ShouldGetNewSerialNumber { get; set; }
    }
}
