using DeployLX.Licensing.v5;
using LicenseValidation;

namespace TrialLicensing
{
    /// <summary>
    /// Validates the trial licence through the licensing library.
    /// </summary>
    internal class TrialLicenseValidator : ILicenseValidator
    {
        public SecureLicense Validate(LicenseValidationRequestInfo requestInfo)
        {
            // The library gets this instance and its type together with the request details.
            return SecureLicenseManager.Validate(this, typeof(TrialLicenseValidator), requestInfo);
        }

        public void Store(SecureLicense license)
        {
            // Persisting is left to the library.
            SecureLicenseManager.Store(license);
        }
    }
}
