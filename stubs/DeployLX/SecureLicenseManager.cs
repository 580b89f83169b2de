// Stand-in for DeployLX Licensing v5 (commercial, not served): the validation entry point. The
// licence server is outside this build, so the stand-in always refuses: Validate throws
// NoLicenseException for every request and never returns a licence.
using System;

namespace DeployLX.Licensing.v5
{
    /// <summary>
    /// Validates and stores licences for a licensed type.
    /// </summary>
    public static class SecureLicenseManager
    {
        /// <summary>
        /// Validates the licence of <paramref name="type"/>. Always refuses.
        /// </summary>
        public static SecureLicense Validate(object instance, Type type, LicenseValidationRequestInfo info)
        {
            throw new NoLicenseException("No valid license found for " + type.Name + ": the license server cannot be reached.");
        }

        /// <summary>
        /// Stores a licence for later validations. The stand-in keeps no licence store: nothing
        /// stored is read back, and Validate still refuses.
        /// </summary>
        public static void Store(SecureLicense license)
        {
        }
    }
}
