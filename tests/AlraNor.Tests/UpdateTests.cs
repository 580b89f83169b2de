using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using App.FilePaths;
using App.UpdaterErrors;
using AlraNor.Common.Log;
using AlraNor.Common.Resources;
using AlraNor.Settings;
using AlraNor.Updater.Core;
using AlraNor.ViewModels;
using Microsoft.Practices.ServiceLocation;
using SettingsStorage;
using Unity;
using UpdateContext;
using UpdaterService;
using Xunit;

namespace AlraNor.Tests
{
    [Collection("app")]
    public class UpdateTests : IDisposable
    {
        /// <summary>
        /// Built once: a zip holding one file, whose MD5 the served list advertises.
        /// </summary>
        private static readonly byte[] Package = Zip("AlraNor.exe", "new build");

        // A self-signed certificate ("CN=AlraNor test") that signs nothing in the package.
        private const string Signer = "MIICDDCCAXWgAwIBAgIUAVUcnGd0SUdfPDS4uXB0PWDxLgswDQYJKoZIhvcNAQELBQAwFzEVMBMGA1UEAwwMQWxyYU5vciB0ZXN0MCAXDTI2MTIxMzIyMzAwOVoYDzIxMjYxMTE5MjIzMDA5WjAXMRUwEwYDVQQDDAxBbHJhTm9yIHRlc3QwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBALjXfEYrlUE4fXm2ZP8nPeGZwKvcPAsTX3mGesOC4peUvyRTKNLyRvhjTszVjG3x94wKIJ2n20zXaXd5vRlI0wJnswFrFop6M6+JUamogDNeVby1no5Ia400YIk+dF5gWLYQqFG6zXVca8vN7zyd3VqTToNGx21dNhD9CI+M2AI7AgMBAAGjUzBRMB0GA1UdDgQWBBRTkdxcMhUFNUCG+r6CejSRTd4ayzAfBgNVHSMEGDAWgBRTkdxcMhUFNUCG+r6CejSRTd4ayzAPBgNVHRMBAf8EBTADAQH/MA0GCSqGSIb3DQEBCwUAA4GBAEPZMW8c9ZclJaLFK84g7+hqeX+ZyLwCSwPgzK/cqG2QZkSeioF656K8+fUL0rAGkw7UhKeq69zTY6ssaaI3HlTlIC2U3bW5weqU0wsqW9w2LuoglI6v0VxflcjwcwimqeSv9tEX+evd2R9y6dq96g2vW8z70N90yN3FzACxJJR/";
        private readonly AppFixture fixture;
        private readonly UpdateServer server;
        private readonly string guid;
        private readonly string program = typeof(UpdateViewModel).Assembly.Location;

        public UpdateTests(AppFixture fixture)
        {
            // The program's GUID is read from the entry assembly, which xunit's own AppDomain lacks.
            Assert.True(Assembly.GetEntryAssembly() != null, "no entry assembly: run with xunit.appDomain=denied");
            this.fixture = fixture;
            // Read only after the check, so a missing entry assembly fails with the hint instead
            // of a null error.
            guid = ProgramInfo.AssemblyGuid;
            server = new UpdateServer(Package);
            // The updater finds the local server through the saved settings. Dispose restores the
            // defaults.
            SetBaseUrl(server.Url);
        }

        public void Dispose()
        {
            server.Dispose();
            ServiceLocator.Current.GetInstance<ISettingsStore>().SaveSettings(new SettingsModel());
            if (Directory.Exists(AppPaths.GetTempDirectory()))
            {
                // Removes what the updates downloaded and unpacked, so the next test starts empty.
                Directory.Delete(AppPaths.GetTempDirectory(), true);
            }
        }

        [Fact]
        public async Task NewerVersionIsFoundWithReleaseNotesNewestFirstAndAnOlderOneIsNot()
        {
            // An older version, two newer ones, and a newer one for another guid that must be
            // ignored. The notes are escaped twice: the XML parser leaves "a &amp; b", and the
            // popup shows "a & b".
            server.Xml = List(App(guid, "0.9", Md5(Package)), App(guid, "99.1", Md5(Package), "a &amp;amp; b"), App(guid, "99.2", Md5(Package), "two"), App("other", "100.0", Md5(Package)));
            string marker = Guid.NewGuid().ToString("N");
            // A unique marker logged just before shows that this test's writes reach today's log
            // file.
            LogProvider.Log.Info(this, marker);
            using (var updater = new ApplicationUpdater(new UpdateRequest()))
            {
                await updater.InitializeAsync(null, null);
                var info = updater.GetNewerVersion(guid, program, out var found);
                Assert.Contains(marker, File.ReadAllText(Path.Combine("Logs", DateTime.Now.ToString("yyyyMMdd") + ".log")));
                Assert.True(found);
                // Only versions above the running program, newest first. 0.9 and the other guid's
                // 100.0 are left out.
                Assert.Equal(new[] { "99.2", "99.1" }, info.VersionsSinceLastUpdate.Select(v => v.Version));

                var popup = fixture.Container.Resolve<UpdateViewModel>();
                popup.Configure(info);
                Assert.Equal(new[] { "two", "a & b" }, popup.Notes.Select(n => n.Notes));
            }
        }

        [Fact]
        public async Task UpdateAsyncDownloadsVerifiesAndUnpacksThePackageReportingProgressAndStatus()
        {
            server.Xml = List(App(guid, "99.0", Md5(Package)));
            var statuses = new List<OperationStatus>();
            var progress = new List<KeyValuePair<OperationStatus, int>>();
            var unzipped = new List<string>();
            using (var updater = new ApplicationUpdater(new UpdateRequest()))
            {
                updater.StatusChanged += (s, e) => statuses.Add(e.GetStatus());
                updater.ProgressChanged += (s, e) => progress.Add(new KeyValuePair<OperationStatus, int>(e.GetStatus(), e.GetPercent()));
                updater.FileUnzipping += (s, e) => unzipped.Add(e.GetMessage());
                await updater.InitializeAsync(null, null);
                var folder = await updater.UpdateAsync(guid, program, true);

                Assert.Equal("new build", File.ReadAllText(Path.Combine(folder.FullName, "AlraNor.exe")));
                // Each status is raised once, in this order.
                Assert.Equal(new[] { OperationStatus.Getting, OperationStatus.Downloading, OperationStatus.Unzipping }, statuses.ToArray());
                Assert.Contains(new KeyValuePair<OperationStatus, int>(OperationStatus.Downloading, 100), progress);
                Assert.Contains(new KeyValuePair<OperationStatus, int>(OperationStatus.Unzipping, 100), progress);
                Assert.Equal(new[] { "AlraNor.exe" }, unzipped);
            }
        }

        [Fact]
        public async Task WrongHashUnsignedPackageAndUnreachableServerFailWithTheirUpdaterErrors()
        {
            // A well-formed but wrong MD5 fails as InvalidHash.
            server.Xml = List(App(guid, "99.0", "0123456789abcdef0123456789abcdef"));
            using (var updater = new ApplicationUpdater(new UpdateRequest()))
            {
                await updater.InitializeAsync(null, null);
                var e = await Assert.ThrowsAsync<UpdaterException>(() => updater.UpdateAsync(guid, program, true));
                Assert.Equal(UpdaterError.InvalidHash, e.GetError());
            }

            server.Xml = List(App(guid, "99.0", Md5(Package)));
            using (var updater = new ApplicationUpdater(new UpdateRequest()))
            {
                // With a signer given, the package must carry its signature. This one does not, so
                // the update fails with VerifyingFailed.
                await updater.InitializeAsync(null, new X509Certificate2(Convert.FromBase64String(Signer)));
                var e = await Assert.ThrowsAsync<UpdaterException>(() => updater.UpdateAsync(guid, program, true));
                Assert.Equal(UpdaterError.VerifyingFailed, e.GetError());
            }

            // The port was just released, so nothing listens there and InitializeAsync itself
            // fails loading the list.
            SetBaseUrl("http://127.0.0.1:" + FreePort() + "/");
            using (var updater = new ApplicationUpdater(new UpdateRequest()))
            {
                var e = await Assert.ThrowsAsync<UpdaterException>(() => updater.InitializeAsync(null, null));
                Assert.Equal(UpdaterError.AppInfoLoadingFailed, e.GetError());
            }
        }

        [Fact]
        public async Task UpdatePopupTellsOfNoNewerVersionAFailedDownloadAndEachUnpackedFile()
        {
            var popup = fixture.Container.Resolve<UpdateViewModel>();
            popup.Configure(null);
            server.Xml = List(App(guid, "0.9", Md5(Package)));
            await RunUpdate(popup);
            // With only 0.9 on offer, the popup reports that it cannot install updates.
            Assert.Equal(CommonResourceManager.Instance.GetResourceString("UnableToInstallUpdatesResourceKey"), popup.StatusMessage);

            // The server answers 404 for this path, which surfaces as DownloadingFailed.
            server.Xml = List(App(guid, "99.0", Md5(Package), null, "missing.zip"));
            await RunUpdate(popup);
            Assert.Equal(CommonResourceManager.Instance.GetEnumResource(UpdaterError.DownloadingFailed), popup.StatusMessage);

            var messages = new List<string>();
            // Status messages pass quickly, so each one is caught as it changes.
            popup.PropertyChanged += (s, e) => messages.Add(popup.StatusMessage);
            server.Xml = List(App(guid, "99.0", Md5(Package)));
            await RunUpdate(popup);
            Assert.Contains("Unzipping: AlraNor.exe", messages);
        }

        private static async Task RunUpdate(UpdateViewModel popup)
        {
            popup.UpdateCommand.Execute().Subscribe();
            var clock = Stopwatch.StartNew();
            // The command runs in the background. The 20-second cap makes a stuck update fail the
            // assert below instead of hanging.
            while (popup.IsBusy && clock.Elapsed < TimeSpan.FromSeconds(20))
            {
                await Task.Delay(50);
            }

            Assert.False(popup.IsBusy);
        }

        private static void SetBaseUrl(string url)
        {
            var store = ServiceLocator.Current.GetInstance<ISettingsStore>();
            var settings = store.GetSettings();
            settings.UpdateBaseUrl = url;
            store.SaveSettings(settings);
        }

        private static string List(params string[] applications) => "<applications>" + string.Concat(applications) + "</applications>";

        /// <summary>
        /// Notes are inserted as given, so callers pass text that is already XML-escaped.
        /// </summary>
        private static string App(string guid, string version, string md5, string notes = null, string path = "pkg/app.zip") =>
            $"<application guid=\"{guid}\"><version version=\"{version}\" path=\"{path}\" md5hash=\"{md5}\"><releaseNotes>{notes}</releaseNotes></version></application>";

        /// <summary>
        /// Lowercase hex, 32 characters, the form the list's md5hash carries.
        /// </summary>
        private static string Md5(byte[] data) => string.Concat(MD5.Create().ComputeHash(data).Select(b => b.ToString("x2")));

        private static byte[] Zip(string name, string text)
        {
            var folder = Path.Combine(Path.GetTempPath(), "alranor-zip-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, name), text);
            // The zip goes beside the folder, not inside it, so it does not include itself.
            ZipFile.CreateFromDirectory(folder, folder + ".zip");
            var data = File.ReadAllBytes(folder + ".zip");
            Directory.Delete(folder, true);
            File.Delete(folder + ".zip");
            return data;
        }

        private static int FreePort()
        {
            // Port 0 lets the OS choose a free port. Stopping the listener releases it for the
            // caller to bind.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Serves the applications list at updates/ and the package at pkg/app.zip on 127.0.0.1.
        /// </summary>
        private sealed class UpdateServer : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();
            private readonly byte[] package;

            public UpdateServer(byte[] package)
            {
                this.package = package;
                Url = "http://127.0.0.1:" + FreePort() + "/";
                listener.Prefixes.Add(Url);
                listener.Start();
                // One pending accept at a time. Serve arms the next one.
                listener.BeginGetContext(Serve, null);
            }

            public string Url { get; }

            public string Xml { get; set; }

            public void Dispose()
            {
                listener.Close();
            }

            private void Serve(IAsyncResult result)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.EndGetContext(result);
                    // Armed before this request is answered, so a following request is not refused
                    // meanwhile.
                    listener.BeginGetContext(Serve, null);
                }
                catch (Exception)
                {
                    // EndGetContext throws once Dispose has closed the listener, and the callback
                    // just ends.
                    return;
                }

                var path = context.Request.Url.AbsolutePath;
                // Any other path, or the list before Xml is set, gets an empty body and therefore
                // a 404.
                var body = path == "/updates/" && Xml != null ? Encoding.UTF8.GetBytes(Xml) : path == "/pkg/app.zip" ? package : new byte[0];
                context.Response.StatusCode = body.Length == 0 ? 404 : 200;
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }
    }
}
