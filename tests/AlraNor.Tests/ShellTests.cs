using System;
using System.IO;
using System.Windows.Forms;
using AlraNor.Entities;
using AlraNor.Settings;
using AlraNor.ViewModels;
using CaptureHandling;
using Observing;
using Licensing2;
using App.FilePaths;
using Microsoft.Practices.ServiceLocation;
using SettingsStorage;
using Xunit;

namespace AlraNor.Tests
{
    [Collection("app")]
    public class ShellTests
    {
        private readonly ISettingsStore store = ServiceLocator.Current.GetInstance<ISettingsStore>();

        public ShellTests()
        {
            // The bootstrapper refreshes the licences before it creates the main window's view model.
            ServiceLocator.Current.GetInstance<ILicenseManager>().RefreshLicenses();
        }

        [Fact]
        public void NotificationRunsTheChosenAnswersActionAndCloses()
        {
            var answered = "";
            var dialog = new MessageDialog { Title = "t", Notification = "n" };
            dialog.SetButtons(MessageBoxButtons.YesNo);
            dialog.SetYesAction(() => answered += "yes");
            var viewModel = new NotificationViewModel();
            var closed = 0;
            viewModel.Closed += (s, e) => closed++;
            viewModel.Configure(dialog);

            // YesNo gives two answers, Yes first.
            Assert.Equal(new[] { DialogResult.Yes, DialogResult.No }, viewModel.Answers);
            viewModel.AnswerCommand.Execute(DialogResult.No).Subscribe();
            Assert.Equal("", answered);
            viewModel.AnswerCommand.Execute(DialogResult.Yes).Subscribe();
            Assert.Equal("yes", answered);
            // Answering No runs no action but still closes, so both answers count as closes.
            Assert.Equal(2, closed);
        }

        [Fact]
        public void DatabaseSelectionOpensOnlyOnTheFirstLaunch()
        {
            // Default settings are a first launch.
            store.SaveSettings(new SettingsModel());
            var viewModel = new MainWindowViewModel();
            var raised = 0;
            viewModel.DBSelectionRequest.Raised += (s, e) => raised++;

            viewModel.CheckAndShowDBSelection();
            viewModel.CheckAndShowDBSelection();

            // The first check clears IsFirstLaunch and saves it, so the second check raises
            // nothing.
            Assert.Equal(1, raised);
            Assert.False(store.GetSettings().IsFirstLaunch);
        }

        [Fact]
        public void CaptureDoesNotStartWithoutAnActivatedLicence()
        {
            var feed = ServiceLocator.Current.GetInstance<IObservableFeed>();
            // A registered handler gives StartCapture something it could start.
            feed.Add<ICaptureHandler>();
            try
            {
                new MainWindowViewModel().StartCapture();
                // Stopping pauses only a feed that was started.
                feed.Stop();
                // The feed not being paused after Stop shows that StartCapture never started it.
                Assert.False(feed.IsPaused());
            }
            finally
            {
                // Runs even when an assert fails, so the handler does not stay in the shared feed.
                feed.Reset();
            }
        }

        [Fact]
        public void ClientIsPatchedOnlyForHM2WhenNotYetPatched()
        {
            var config = AppPaths.GetRoamingConfigPath();
            Directory.CreateDirectory(Path.GetDirectoryName(config));
            var viewModel = new MainWindowViewModel();
            try
            {
                File.WriteAllText(config, "<s25292 />");
                viewModel.CheckAndPatchClient();
                // With the default database no patch is applied.
                Assert.DoesNotContain("s25182", File.ReadAllText(config));

                store.SaveSettings(new SettingsModel { Database = DatabaseType.HM2 });
                viewModel.CheckAndPatchClient();
                Assert.Contains("s25182", File.ReadAllText(config));

                // This content counts as already patched, so the file must stay exactly as
                // written.
                File.WriteAllText(config, "<s24978 />");
                viewModel.CheckAndPatchClient();
                Assert.Equal("<s24978 />", File.ReadAllText(config));
            }
            finally
            {
                // Restores defaults and removes the config even after a failed assert.
                store.SaveSettings(new SettingsModel());
                File.Delete(config);
            }
        }
    }
}
