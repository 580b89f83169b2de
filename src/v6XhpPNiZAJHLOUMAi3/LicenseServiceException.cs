using System;

namespace v6XhpPNiZAJHLOUMAi3
{
    /// <summary>
    /// Adding a licence failed for a reason other than the licence itself.
    /// </summary>
    internal class LicenseServiceException : Exception
    {
        public LicenseServiceException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
