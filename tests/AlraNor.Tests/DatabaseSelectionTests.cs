using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using App.FilePaths;
using App.SettingsStore;
using AlraNor.Entities;
using AlraNor.Settings;
using AlraNor.ViewModels;
using Microsoft.Practices.ServiceLocation;
using Running;
using SettingsStorage;
using Xunit;

namespace AlraNor.Tests
{
    /// <summary>
    /// The database selection popup as the program drives it. Element and attribute names in the
    /// tracker files are the hidden-string tokens the code's XPaths expect.
    /// </summary>
    [Collection("app")]
    public class DatabaseSelectionTests : IDisposable
    {
        // Under Mono ProgramFilesX86 is "", so the client's executable path is relative to the
        // working directory (the fixture's temp folder).
        private const string ClientExe = "s20810/s20852/s23920";

        /// <summary>
        /// This file is rewritten by each test and deleted in Dispose.
        /// </summary>
        private readonly string configPath = AppPaths.GetRoamingConfigPath();

        private readonly List<MessageDialog> dialogs = new List<MessageDialog>();

        public DatabaseSelectionTests()
        {
            // The folder is created so that File.WriteAllText on the config path cannot fail for a
            // missing directory.
            Directory.CreateDirectory(Path.GetDirectoryName(this.configPath));
        }

        public void Dispose()
        {
            // Dispose removes both files and saves default settings, so the next test in the
            // collection starts from the default choice.
            File.Delete(this.configPath);
            File.Delete(ClientExe);
            ServiceLocator.Current.GetInstance<ISettingsStore>().SaveSettings(new SettingsModel());
        }

        [Fact]
        public void SelectingHM2AddsBothFoldersOnceAndSavesXmlOutput()
        {
            // The installer puts this program's folder beside the entry assembly, as the program
            // has one; xunit's own AppDomain has none unless xunit.appDomain is "denied".
            Assert.True(Assembly.GetEntryAssembly() != null, "no entry assembly: run with xunit.appDomain=denied");
            // Selecting twice checks that the folder entries below are added only once, not once
            // per selection.
            File.WriteAllText(this.configPath, "<s25818 />");
            Assert.True(this.Select(DatabaseType.HM2, DialogResult.No));
            Assert.True(this.Select(DatabaseType.HM2, DialogResult.No));

            // The entries are read back from the file itself, not from anything held in memory.
            string entries = Load(this.configPath).DocumentElement.GetAttribute("s25192");
            string ownFolder = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "s18802");
            string clientFolder = Path.GetFullPath(Path.Combine("s18832", "PPPoker"));
            Assert.Equal(1, Count(entries, "s26268_" + ownFolder + "_16_s26392"));
            Assert.Equal(1, Count(entries, "s26268_" + clientFolder + "_33554432_s26392"));
            Assert.Equal(2, this.dialogs.Count(d => d.GetButtons() == MessageBoxButtons.YesNo));
            AssertSaved(DatabaseType.HM2, OutputFormat.XML);

            // An excluded list naming this program's folder loses it and keeps the rest.
            File.WriteAllText(this.configPath, $"<s26078 s25192=\"{ownFolder.ToUpperInvariant()}|keep\" />");
            this.Select(DatabaseType.HM2, DialogResult.No);
            Assert.Equal("keep", Load(this.configPath).DocumentElement.GetAttribute("s25192"));
        }

        [Fact]
        public void MissingTrackerSettingsFileIsLeftUntouched()
        {
            Assert.True(this.Select(DatabaseType.HM2, DialogResult.No));
            // The file is not created when it is absent.
            Assert.False(File.Exists(this.configPath));
            Assert.Empty(this.dialogs);
            AssertSaved(DatabaseType.HM2, OutputFormat.XML);
        }

        [Fact]
        public void FailingH2NInstallIsLoggedAndChoiceStillSavedAndPopupCloses()
        {
            // Under Mono the Windows folder is "", so the installer cannot find the tracker's
            // folder; the exclusion store itself cannot be written on this platform.
            const string Logged = "ERROR ProcessExclusionChecks.ProcessExclusionRule - s24812";
            string log = Path.Combine("Logs", DateTime.Now.ToString("yyyyMMdd") + ".log");
            // Occurrences already in today's log are counted first, so the test expects exactly
            // one new entry.
            int before = File.Exists(log) ? Count(File.ReadAllText(log), Logged) : 0;

            Assert.True(this.Select(DatabaseType.H2N, DialogResult.No));

            Assert.Equal(before + 1, Count(File.ReadAllText(log), Logged));
            AssertSaved(DatabaseType.H2N, OutputFormat.XML);
        }

        [Fact]
        public void SelectingPT4SavesPokerStarsOutputAndOffersBothFollowUps()
        {
            Assert.True(this.Select(DatabaseType.PT4, DialogResult.No));
            Assert.Equal(2, this.dialogs.Count(d => d.GetButtons() == MessageBoxButtons.YesNo));
            AssertSaved(DatabaseType.PT4, OutputFormat.PokerStars);
        }

        [Fact]
        public void OldDHClientIsWarnedAndCancelKeepsThePreviousChoice()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ClientExe));
            File.WriteAllText(ClientExe, string.Empty);
            var store = ServiceLocator.Current.GetInstance<ISettingsStore>();
            // A previous choice is saved here so that Cancel can be seen to keep it.
            store.SaveSettings(new SettingsModel { Database = DatabaseType.PT4 });

            Assert.False(this.Select(DatabaseType.DH, DialogResult.Cancel));

            var dialog = Assert.Single(this.dialogs);
            Assert.Equal(MessageBoxButtons.OKCancel, dialog.GetButtons());
            Assert.Equal("s23840_0.0.0.0_1.6.6.3167", dialog.Notification);
            // A fresh store reads what was persisted, not any cached value.
            Assert.Equal(DatabaseType.PT4, new XmlSettingsStore().GetSettings().Database);
        }

        [Fact]
        public void LauncherConfigPatchAddsItsNodeOnlyWhenNotApplied()
        {
            var patch = ServiceLocator.Current.GetInstance<IConfigPatch>();
            File.WriteAllText(this.configPath, "<s25292 />");
            Assert.False(patch.IsApplied());

            patch.Apply();
            var root = Load(this.configPath).DocumentElement;
            var node = (XmlElement)root.SelectSingleNode("s25146/s25182");
            Assert.Equal("s25242", node.GetAttribute("s25232"));
            Assert.Equal("s25206", node.GetAttribute("s25192"));
            Assert.Single(root.SelectNodes("s25146/s25182"));
            Assert.Single(root.SelectNodes("s25332"));

            // Once IsApplied reports true, Apply must leave the file byte for byte unchanged.
            File.WriteAllText(this.configPath, "<s24978 />");
            Assert.True(patch.IsApplied());
            patch.Apply();
            Assert.Equal("<s24978 />", File.ReadAllText(this.configPath));
        }

        private bool Select(DatabaseType database, DialogResult answer)
        {
            var closed = false;
            var viewModel = new DBSelectionViewModel();
            viewModel.Closed += (s, e) => closed = true;
            viewModel.Configure(null);
            // Every dialog is recorded and answered at once with the same answer.
            viewModel.NotificationRequest.Raised += (s, e) =>
            {
                var dialog = (MessageDialog)((DialogNotification)e.Context).Content;
                this.dialogs.Add(dialog);
                dialog.Answer(answer);
            };
            // The command's observable is subscribed and closed is read straight afterwards, so
            // this relies on the command finishing synchronously.
            viewModel.SelectCommand.Execute(database).Subscribe();
            return closed;
        }

        private static void AssertSaved(DatabaseType database, OutputFormat format)
        {
            var saved = new XmlSettingsStore().GetSettings();
            Assert.Equal(database, saved.Database);
            Assert.Equal(format, saved.OutputFormat);
        }

        private static XmlDocument Load(string path)
        {
            var document = new XmlDocument();
            document.Load(path);
            return document;
        }

        /// <summary>
        /// Counts non-overlapping occurrences: splitting "a|b|a" on "a" gives 3 pieces, so 2
        /// occurrences. Empty text gives 1 piece, so 0.
        /// </summary>
        private static int Count(string text, string part) => text.Split(new[] { part }, StringSplitOptions.None).Length - 1;
    }
}
