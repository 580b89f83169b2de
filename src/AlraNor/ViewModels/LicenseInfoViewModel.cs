/*
 * Exposes license details as read-only bound values. Each getter reads straight from the wrapped
 * ILicenseInfo, so nothing is cached.
 */
namespace AlraNor.ViewModels
{
    using Common.Wpf.Mvvm;
    using LicenseStatus;
    using Licensing;
    using System;
    using System.Runtime.CompilerServices;

    public class LicenseInfoViewModel : ViewModelBase
    {
        private readonly ILicenseInfo licenseInfo;

        #region Constructors and Destructors

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal LicenseInfoViewModel(ILicenseInfo licenseInfo)
        {
            // A null source is rejected here, so the getters never need their own null checks.
            this.licenseInfo = licenseInfo ?? throw new ArgumentNullException(nameof(licenseInfo));
        }

        #endregion

        #region Public Properties

        public string Serial
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => this.licenseInfo.Serial;
        }

        public LicenseSubType LicenseSubType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => this.licenseInfo.LicenseSubType;
        }

        public int DaysLeft
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => this.licenseInfo.TimeRemaining().Days;
        }

        #endregion
    }
}
