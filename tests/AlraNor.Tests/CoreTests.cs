using System;
using System.IO;
using System.Linq;
using AlraNor.Common.Log;
using AlraNor.Common.Resources;
using AlraNor.Entities;
using Exporting;
using LogCleanup;
using Xunit;

namespace AlraNor.Tests
{
    [Collection("app")]
    public class CoreTests
    {
        [Fact]
        public void ResourceKeyWithAnEntryGivesItsTextAndAnyOtherKeyGivesItself()
        {
            var resources = CommonResourceManager.Instance;

            Assert.Equal("Hand history import", resources.GetResourceString(ResourceIdentifiers.CheckTrueStarHistorysTitle));
            // A key with no entry comes back unchanged.
            Assert.Equal("NoSuchKey", resources.GetResourceString("NoSuchKey"));
            Assert.Equal("PT4", resources.GetEnumResource(DatabaseType.PT4));
        }

        [Fact]
        public void LoggedErrorReachesTodaysLogFile()
        {
            // The log file is named after the local date as yyyyMMdd followed by ".log".
            string file = Path.Combine("Logs", DateTime.Now.ToString("yyyyMMdd") + ".log");
            // The file is deleted afterwards only if this test created it, so the day's real log
            // is kept.
            bool existed = File.Exists(file);
            // A unique marker means older entries in the same file cannot satisfy the assertions.
            string marker = Guid.NewGuid().ToString("N");
            try
            {
                LogProvider.Log.Error(this, marker, new InvalidOperationException("boom"));

                string text = File.ReadAllText(file);
                Assert.Contains("ERROR " + typeof(CoreTests).FullName + " - " + marker, text);
                Assert.Contains("System.InvalidOperationException: boom", text);
            }
            finally
            {
                if (!existed)
                {
                    File.Delete(file);
                }
            }
        }

        [Fact]
        public void CleanerDeletesLogsOlderThanThirtyDaysAndKeepsNewerOnes()
        {
            string directory = "Logs";
            Directory.CreateDirectory(directory);
            string old = Path.Combine(directory, "alranor-test-old.log");
            string recent = Path.Combine(directory, "alranor-test-recent.log");
            File.WriteAllText(old, "old");
            // 31 and 29 days fall one day on either side of the 30-day cutoff, away from the exact
            // boundary.
            File.SetLastWriteTime(old, DateTime.Now.AddDays(-31));
            File.WriteAllText(recent, "recent");
            File.SetLastWriteTime(recent, DateTime.Now.AddDays(-29));
            try
            {
                LogCleaner.CleanOldLogs();

                Assert.False(File.Exists(old));
                Assert.True(File.Exists(recent));
            }
            finally
            {
                // File.Delete does not throw for a file that is already gone, which is the
                // expected case for the old file.
                File.Delete(old);
                File.Delete(recent);
            }
        }

        [Fact]
        public void ImporterNamesOfEveryDatabaseAndFormatAreDistinct()
        {
            var names = (from database in Enum.GetValues(typeof(DatabaseType)).Cast<DatabaseType>()
                         from format in new[] { OutputFormat.IPoker, OutputFormat.PokerStars, OutputFormat.AsianPokerClubs }
                         select ExportNameFormatter.FormatFileName(database, format)).ToList();

            // Importers are registered under these names, so any clash would let one database and
            // format pair resolve another's importer.
            Assert.Equal(names.Count, names.Distinct().Count());
        }
    }
}
