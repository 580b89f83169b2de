using System;
using System.Linq;
using System.Reactive;
using AlraNor.Common.Resources;
using AlraNor.Common.Wpf.Mvvm;
using AlraNor.Entities;
using AlraNor.Settings;
using Licensing2;
using Microsoft.Practices.ServiceLocation;
using Notifications;
using Observing;
using Prism.Interactivity.InteractionRequest;
using ReactiveUI;

namespace AlraNor.ViewModels
{
    /// <summary>
    /// The main window's view model: licence text and flags, the startup checks, and the popups
    /// (registration, update, database selection, settings) it raises for the window to show, and
    /// the start of the capture feed's workers.
    /// </summary>
    public class MainWindowViewModel : ViewModelBase
    {
        private readonly ILicenseManager licenseManager;
        private readonly ISettingsStore settingsStore;
        private string licenseText;
        private bool isTrial;
        private bool isUpgradable;

        public MainWindowViewModel()
        {
            licenseManager = ServiceLocator.Current.GetInstance<ILicenseManager>();
            settingsStore = ServiceLocator.Current.GetInstance<ISettingsStore>();
            RegistrationNotificationRequest = new InteractionRequest<INotification>();
            UpdateNotificationRequest = new InteractionRequest<INotification>();
            DBSelectionRequest = new InteractionRequest<INotification>();
            SettingsRequest = new InteractionRequest<INotification>();
            ShowSettingsCommand = ReactiveCommand.Create(() => SettingsRequest.Raise(new NotificationRequest()));
            RefreshLicenseText();
        }

        public InteractionRequest<INotification> RegistrationNotificationRequest { get; }

        public InteractionRequest<INotification> UpdateNotificationRequest { get; }

        public InteractionRequest<INotification> DBSelectionRequest { get; }

        public InteractionRequest<INotification> SettingsRequest { get; }

        public ReactiveCommand<Unit, Unit> ShowSettingsCommand { get; }

        public string LicenseText
        {
            get => licenseText;
            private set => this.RaiseAndSetIfChanged(ref licenseText, value);
        }

        public bool IsTrial
        {
            get => isTrial;
            set => this.RaiseAndSetIfChanged(ref isTrial, value);
        }

        public bool IsUpgradable
        {
            get => isUpgradable;
            set => this.RaiseAndSetIfChanged(ref isUpgradable, value);
        }

        /// <summary>
        /// Opens the update popup with the pending update that App.CheckForUpdates found.
        /// </summary>
        public void ShowUpdateView()
        {
            UpdateNotificationRequest.Raise(new UpdateNotification(App.GetPendingUpdateInfo()));
        }

        public void RefreshLicenseText()
        {
            string format = CommonResourceManager.Instance.GetResourceString("LicenseTextResourceKey");
            LicenseText = string.Join(Environment.NewLine, licenseManager.GetLicenses()
                .Select(x => new LicenseInfoViewModel(x))
                .Select(x => string.Format(format, x.Serial, CommonResourceManager.Instance.GetEnumResource(x.LicenseSubType), x.DaysLeft)));
        }

        /// <summary>
        /// On the first launch the database selection popup opens. The flag is saved before the
        /// popup reads the settings, so the choice made there is kept.
        /// </summary>
        public void CheckAndShowDBSelection()
        {
            SettingsModel settings = settingsStore.GetSettings();
            if (!settings.IsFirstLaunch)
            {
                return;
            }

            settings.IsFirstLaunch = false;
            settingsStore.SaveSettings(settings);
            DBSelectionRequest.Raise(new NotificationRequest());
        }

        /// <summary>
        /// Starts the capture feed's workers, once the window is up; without an activated licence
        /// nothing is captured.
        /// </summary>
        public void StartCapture()
        {
            if (licenseManager.HasActivatedLicense())
            {
                ServiceLocator.Current.GetInstance<IObservableFeed>().Start();
            }
        }

        /// <summary>
        /// With HM2 as the saved database, the client's configuration patch is applied unless it
        /// already is.
        /// </summary>
        public void CheckAndPatchClient()
        {
            if (settingsStore.GetSettings().Database != DatabaseType.HM2)
            {
                return;
            }

            IConfigPatch configPatch = ServiceLocator.Current.GetInstance<IConfigPatch>();
            if (!configPatch.IsApplied())
            {
                configPatch.Apply();
            }
        }
    }
}
