using System;
using System.IO;
using App.SettingsStore;
using AlraNor.Entities;
using AlraNor.Settings;
using AlraNor.ViewModels;
using Microsoft.Practices.ServiceLocation;
using SettingsStorage;
using Unity;
using Xunit;

namespace AlraNor.Tests
{
    [Collection("app")]
    public class SettingsTests : IDisposable
    {
        private readonly AppFixture fixture;

        public SettingsTests(AppFixture fixture)
        {
            this.fixture = fixture;
        }

        public void Dispose()
        {
            // Restores defaults so later tests in the collection start from a fresh settings file.
            ServiceLocator.Current.GetInstance<ISettingsStore>().SaveSettings(new SettingsModel());
        }

        [Fact]
        public void MissingFileGivesDefaultsAndSavedValuesSurviveANewStore()
        {
            File.Delete("settings.xml");
            var store = new XmlSettingsStore();
            // Building the store is enough to create a missing settings.xml.
            Assert.True(File.Exists("settings.xml"));
            var settings = store.GetSettings();
            Assert.True(settings.IsFirstLaunch);
            Assert.Equal(DatabaseType.DH, settings.Database);

            settings.Database = DatabaseType.PT4;
            settings.PlayerIdPrefix = "pp";
            store.SaveSettings(settings);

            var read = new XmlSettingsStore().GetSettings();
            Assert.Equal(DatabaseType.PT4, read.Database);
            Assert.Equal("pp", read.PlayerIdPrefix);
        }

        [Fact]
        public void TruncatedFileGivesDefaultsAndIsRewritten()
        {
            new XmlSettingsStore().SaveSettings(new SettingsModel { Database = DatabaseType.PT4, PlayerIdPrefix = "pp" });
            string saved = File.ReadAllText("settings.xml");
            // Half of the file is invalid XML. The store must fall back to defaults and rewrite a
            // complete file.
            File.WriteAllText("settings.xml", saved.Substring(0, saved.Length / 2));

            var read = new XmlSettingsStore().GetSettings();

            Assert.Equal(DatabaseType.DH, read.Database);
            // A defaulted PlayerIdPrefix is empty, not null.
            Assert.Equal(string.Empty, read.PlayerIdPrefix);
            Assert.True(read.IsFirstLaunch);
            Assert.Contains("</Settings>", File.ReadAllText("settings.xml"));
        }

        [Fact]
        public void SettingsPopupSavesTheEditedOptionsAndCloses()
        {
            var viewModel = fixture.Container.Resolve<SettingsViewModel>();
            int closed = 0;
            viewModel.Closed += (s, e) => closed++;
            viewModel.Configure(null);

            viewModel.Settings.DisableWarnings = true;
            viewModel.Settings.OutputFormat = OutputFormat.PokerStars;
            viewModel.SaveCommand.Execute().Subscribe();

            // A new store reads from disk, which proves the save reached the file and not only
            // memory.
            var read = new XmlSettingsStore().GetSettings();
            Assert.True(read.DisableWarnings);
            Assert.Equal(OutputFormat.PokerStars, read.OutputFormat);
            Assert.Equal(1, closed);
        }

        [Fact]
        public void CancelClosesThePopupAndSavesNothing()
        {
            var viewModel = fixture.Container.Resolve<SettingsViewModel>();
            int closed = 0;
            viewModel.Closed += (s, e) => closed++;
            viewModel.Configure(null);

            viewModel.Settings.DisableWarnings = true;
            viewModel.CancelCommand.Execute().Subscribe();

            // Neither the shared store nor the file may show the edit. It lived only in the view
            // model's copy.
            Assert.False(ServiceLocator.Current.GetInstance<ISettingsStore>().GetSettings().DisableWarnings);
            Assert.False(new XmlSettingsStore().GetSettings().DisableWarnings);
            Assert.Equal(1, closed);
        }
    }
}
