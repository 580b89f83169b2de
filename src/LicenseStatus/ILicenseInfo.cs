using System;
using DeployLX.Licensing.v5;
using AlraNor.Licensing;

namespace LicenseStatus
{
    /// <summary>
    /// One licence as the licence manager and the licence views read it.
    /// </summary>
    internal interface ILicenseInfo
    {
        bool IsTrial { get; }

        SecureLicense License { get; }

        LicenseSubType LicenseSubType { get; }

        string Serial { get; }

        /// <summary>The prize pool limit.</summary>
        decimal Balance();

        /// <summary>The big blind limit.</summary>
        int ExecutableDaysLimit();

        TimeSpan TimeRemaining();

        bool IsActivated();

        bool IsExpired();

        bool IsRegistered();

        bool IsValid();

        LicenseType Kind();

        void SetExpiryDate(DateTime value);
    }
}
