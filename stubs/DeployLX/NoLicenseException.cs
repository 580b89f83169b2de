// Stand-in for DeployLX Licensing v5 (commercial, not served): the exception validation throws when
// no valid licence is found. The stand-in always refuses with it; it carries no DATA block.
using System;

namespace DeployLX.Licensing.v5
{
    /// <summary>
    /// Thrown when validation finds no valid licence.
    /// </summary>
    public class NoLicenseException : Exception
    {
        public NoLicenseException(string message) : base(message)
        {
        }
    }
}
