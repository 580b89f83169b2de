// Stand-in for the licence web service's client (DeployLXLicensingServer): the service is outside
// this build, so every call fails as an unreachable web service does.

using System;
using System.Net;

namespace AlraNor.Licensing
{
    /// <summary>
    /// Client of the licence web service (expiry dates of paid serials). The service is outside
    /// this build and cannot be reached: every call fails as an unreachable web service does.
    /// </summary>
    internal class DeployLXLicensingServer : IDisposable
    {
        /// <summary>
        /// Looks up the expiry dates of the given encrypted serials. Always fails.
        /// </summary>
        public DateTime[] GetExpiryDate(string[] encryptedSerials)
        {
            throw new WebException("The license web service cannot be reached.", WebExceptionStatus.ConnectFailure);
        }

        public void Dispose()
        {
            // No connection is ever opened, so there is nothing to release.
        }
    }
}
