namespace AlraNor.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive;
    using Common.Wpf.Mvvm;
    using Entities;
    using Microsoft.Practices.ServiceLocation;
    using ReactiveUI;
    using Settings;

    /// <summary>
    /// Settings popup: edits a copy of the saved settings; Save stores the copy and closes, Cancel
    /// closes and leaves the saved settings as they were.
    /// </summary>
    public class SettingsViewModel : PopupWindowViewModel, ISettingsViewModel
    {
        private readonly ISettingsStore settingsStore;
        private SettingsModel settings;

        public SettingsViewModel()
        {
            this.settingsStore = ServiceLocator.Current.GetInstance<ISettingsStore>();
        }

        /// <summary>
        /// The copy being edited; the view shows only the options the user sets.
        /// </summary>
        public SettingsModel Settings
        {
            get => this.settings;
            private set => this.RaiseAndSetIfChanged(ref this.settings, value);
        }

        /// <summary>
        /// The output formats that have importers.
        /// </summary>
        public IEnumerable<OutputFormat> OutputFormats { get; } = new[] { OutputFormat.IPoker, OutputFormat.PokerStars, OutputFormat.AsianPokerClubs };

        public IEnumerable<EnumPokerSites> OutputSubFormats { get; } = Enum.GetValues(typeof(EnumPokerSites)).Cast<EnumPokerSites>().ToArray();

        public ReactiveCommand<Unit, Unit> SaveCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> CancelCommand { get; private set; }

        public override void Configure(object viewModelInfo)
        {
            this.Settings = this.settingsStore.GetSettings();
            this.SaveCommand = ReactiveCommand.Create(this.Save);
            this.CancelCommand = ReactiveCommand.Create(this.OnClosed);
            this.OnInitialized();
        }

        private void Save()
        {
            this.settingsStore.SaveSettings(this.Settings);
            this.OnClosed();
        }
    }
}
