using System.IO;
using App.SettingsStore;
using AlraNor.Entities;
using Xunit;

namespace AlraNor.Tests
{
    [Collection("app")]
    public class SettingsTests
    {
        [Fact]
        public void MissingFileGivesDefaultsAndSavedValuesSurviveANewStore()
        {
            File.Delete("settings.xml");
            var store = new SettingsStore2();
            Assert.True(File.Exists("settings.xml"));
            var settings = store.GetSettings();
            Assert.True(settings.IsFirstLaunch);
            Assert.Equal(DatabaseType.DH, settings.Database);

            settings.Database = DatabaseType.PT4;
            settings.PlayerIdPrefix = "pp";
            store.SaveSettings(settings);

            var read = new SettingsStore2().GetSettings();
            Assert.Equal(DatabaseType.PT4, read.Database);
            Assert.Equal("pp", read.PlayerIdPrefix);
        }
    }
}
