using DeployLX.Licensing.v5;

namespace LicenseValidation
{
    /// <summary>
    /// Validates and stores the licence of one licence kind (registered under the LicenseType name).
    /// </summary>
    internal interface ILicenseValidator
    {
        SecureLicense Validate(LicenseValidationRequestInfo requestInfo);

        void Store(SecureLicense license);
    }
}
