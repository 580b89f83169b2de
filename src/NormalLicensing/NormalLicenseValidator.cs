using DeployLX.Licensing.v5;
using LicenseValidation;

namespace NormalLicensing
{
    /// <summary>
    /// Validates the paid (normal) licence through the licensing library.
    /// </summary>
    internal class NormalLicenseValidator : ILicenseValidator
    {
        public SecureLicense Validate(LicenseValidationRequestInfo requestInfo)
        {
            return SecureLicenseManager.Validate(this, typeof(NormalLicenseValidator), requestInfo);
        }

        public void Store(SecureLicense license)
        {
            SecureLicenseManager.Store(license);
        }
    }
}
