using System;

namespace oPrOEFNdKNeibxmqGcD
{
    /// <summary>
    /// The licence server rejected the serial until the user activates it.
    /// </summary>
    internal class LicenseRejectedException : Exception
    {
        public LicenseRejectedException() : base("License was rejected: user activation is needed.")
        {
        }
    }
}
