namespace AlraNor.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reactive;
    using Common.Wpf.Mvvm;
    using Licensing2;
    using Microsoft.Practices.ServiceLocation;
    using ReactiveUI;

    /// <summary>
    /// Registration popup: takes an e-mail and a serial, activates the serial through the licence
    /// manager, shows why an activation failed, lists the licences, and closes once one succeeds.
    /// </summary>
    public class RegistrationViewModel : PopupWindowViewModel, IRegistrationViewModel
    {
        private readonly ILicenseManager licenseManager;
        private string email;
        private string serial;
        private string errorMessage;
        private ObservableCollection<LicenseInfoViewModel> licenses;

        public RegistrationViewModel()
        {
            this.licenseManager = ServiceLocator.Current.GetInstance<ILicenseManager>();
        }

        public string Email
        {
            get => this.email;
            set => this.RaiseAndSetIfChanged(ref this.email, value);
        }

        public string Serial
        {
            get => this.serial;
            set => this.RaiseAndSetIfChanged(ref this.serial, value);
        }

        /// <summary>
        /// Message of the last failed activation; null when there is none.
        /// </summary>
        public string ErrorMessage
        {
            get => this.errorMessage;
            private set => this.RaiseAndSetIfChanged(ref this.errorMessage, value);
        }

        public ObservableCollection<LicenseInfoViewModel> Licenses
        {
            get => this.licenses;
            private set => this.RaiseAndSetIfChanged(ref this.licenses, value);
        }

        public ReactiveCommand<Unit, Unit> ActivateCommand { get; private set; }

        public override void Configure(object viewModelInfo)
        {
            this.ActivateCommand = ReactiveCommand.Create(this.Activate);
            this.LoadLicenses();
            this.OnInitialized();
        }

        private void Activate()
        {
            this.ErrorMessage = null;
            var activated = false;
            try
            {
                activated = this.licenseManager.ActivateSerial(this.Serial, this.Email);
            }
            catch (Exception ex)
            {
                // The licence manager has logged the failure; its message is what the user sees.
                this.ErrorMessage = ex.Message;
            }

            // A failed attempt changes the list too: the manager keeps the refused licence.
            this.LoadLicenses();
            if (activated)
            {
                this.OnClosed();
            }
        }

        private void LoadLicenses()
        {
            this.Licenses = new ObservableCollection<LicenseInfoViewModel>(
                this.licenseManager.GetLicenses().Select(x => new LicenseInfoViewModel(x)));
        }
    }
}
