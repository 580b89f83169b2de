/*
 * Checks a remote list of application versions, downloads the newest one that is newer than a
 * given assembly, verifies its MD5 hash and optionally its Authenticode signer, unzips it and can
 * copy the unpacked tree into place. InitializeAsync must succeed first: it fills allApplications
 * and sets isReady, and the lookup and update methods return null until then. Each phase (getting,
 * downloading, unzipping, copying) runs inside an OperationScope for its OperationStatus on the
 * shared operation, and byte-level progress is raised through ProgressChanged tagged with that
 * status. Downloads go to the app-data directory, which is wiped on initialization and on Dispose.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using App.FilePaths;
using App.OperationEvents;
using App.OperationScopes;
using App.ProgressEvents;
using App.StatusEvents;
using App.UpdaterErrors;
using AppUpdates;
using AlraNor.Updater.Core;

namespace UpdaterService
{
    internal class ApplicationUpdater : UpdaterBase, IDisposable
    {
        /// <summary>
        /// Source of the available application list, queried once per InitializeAsync call.
        /// </summary>
        private readonly IUpdateChecker webApi;
        /// <summary>
        /// Optional signer certificate; when null, unpacked files are not checked for signatures.
        /// </summary>
        private X509Certificate2 applicationCertificate;
        /// <summary>
        /// Snapshot of every entry returned by the update check; FindApplication filters it per
        /// guid.
        /// </summary>
        private ApplicationInfo[] allApplications;
        /// <summary>
        /// Set only after the update list has been fetched without an exception.
        /// </summary>
        private bool isReady;
        /// <summary>
        /// Built with OnStatusChanged as its callback, so status changes from the operation scopes
        /// surface as StatusChanged events.
        /// </summary>
        private readonly Operation operation;

        public ApplicationUpdater(IUpdateChecker webApi)
        {
            this.webApi = webApi;
            operation = new Operation(OnStatusChanged);
        }

        /// <summary>
        /// Raised once per 4096-byte buffer during download, unzip and copy, plus once more for the
        /// final zero-byte read.
        /// </summary>
        public event EventHandler<OperationProgressEventArgs> ProgressChanged;

        public event EventHandler<StatusChangedEventArgs> StatusChanged;

        public event EventHandler<OperationChangedEventArgs> FileUnzipping;

        public event EventHandler<OperationChangedEventArgs> FileCopying;

        public bool IsInitialized => isReady;

        public Operation Operation => operation;

        public virtual async Task InitializeAsync(string pathToUpdatingData = null, X509Certificate2 assemblyCertificate = null)
        {
            applicationCertificate = assemblyCertificate;
            // Removes leftover downloads from an earlier run before any new download can be
            // written there.
            DeleteDirectory();

            // A blank path falls back to the base URL; any other value is resolved through
            // AppPaths.
            if (string.IsNullOrWhiteSpace(pathToUpdatingData))
            {
                pathToUpdatingData = AppPaths.GetBaseUrl();
            }
            else
            {
                pathToUpdatingData = AppPaths.ResolveUrl(pathToUpdatingData);
            }

            using (new OperationScope(this.operation, OperationStatus.Getting))
            {
                var applications = await webApi.CheckForUpdates(pathToUpdatingData);
                // Materialized to an array so later lookups do not enumerate the checker's result
                // again.
                allApplications = applications.ToArray();
                // Set inside the scope after the fetch, so an exception from CheckForUpdates
                // leaves the previous readiness unchanged.
                isReady = true;
            }
        }

        /// <summary>
        /// Discards the found entry and reports only whether a newer version exists; false also
        /// covers the not-initialized case.
        /// </summary>
        public virtual bool TryGetNewerVersion(string guid, string assemblyPath)
        {
            GetNewerVersion(guid, assemblyPath, out var status);
            return status;
        }

        public virtual ApplicationInfo GetNewerVersion(string guid, string assemblyPath, out bool status)
        {
            status = false;
            if (!isReady)
            {
                return null;
            }

            // The current version is read from the assembly file's metadata, not from the running
            // process.
            var currentAssemblyName = AssemblyName.GetAssemblyName(assemblyPath);
            var appInfo = FindApplication(guid, currentAssemblyName.Version);

            status = appInfo != null;
            return appInfo;
        }

        /// <summary>
        /// Returns null when not initialized or when nothing newer exists; otherwise it downloads,
        /// checks the hash, unpacks, optionally checks signatures, and copies unless doNotMoveData
        /// is true. Either way the returned directory is the unpack directory.
        /// </summary>
        public virtual async Task<DirectoryInfo> UpdateAsync(string guid, string applicationPath, bool doNotMoveData)
        {
            if (!isReady)
            {
                return null;
            }

            var assemblyName = AssemblyName.GetAssemblyName(applicationPath);
            var appInfo = FindApplication(guid, assemblyName.Version);

            if (appInfo == null)
            {
                return null;
            }

            var file = await DownloadApplicationAsync(appInfo);
            var hashedFile = await ComputeFileHashAsync(file);
            // The hash from ComputeFileHashAsync is lowercase hex, and this is an ordinal string
            // comparison, so the server value must match in case as well as digits.
            if (appInfo.Version.Md5hash != hashedFile)
            {
                throw new UpdaterException(UpdaterError.InvalidHash);
            }
            var unpackedDir = await UnpackFile(file);
            // With a certificate given, every unpacked program file must be signed with it.
            if (applicationCertificate != null && !unpackedDir.GetFiles("*.exe", SearchOption.AllDirectories).Concat(unpackedDir.GetFiles("*.dll", SearchOption.AllDirectories)).All(IsSignedWithApplicationCertificate))
            {
                throw new UpdaterException(UpdaterError.VerifyingFailed);
            }

            // Lets the caller take the verified files from the unpack directory without anything
            // being copied.
            if (doNotMoveData)
            {
                return unpackedDir;
            }

            await CopyDirectoryAsync(unpackedDir);

            return unpackedDir;
        }

        /// <summary>
        /// Deletes only the download directory; the unpack directory is left in place.
        /// </summary>
        public void Dispose()
        {
            DeleteDirectory();
        }

        protected virtual void OnProgressChanged(int percent)
        {
            ProgressChanged?.Invoke
                (
                    this, 
                    new OperationProgressEventArgs
                    (
                        percent,
                        this.operation.OperationStatus
                    )
                );
        }

        /// <summary>
        /// Receives status values from the Operation object it was passed to in the constructor.
        /// </summary>
        protected virtual void OnStatusChanged(OperationStatus status)
        {
            StatusChanged?.Invoke
                (
                    this, 
                    new StatusChangedEventArgs
                    (
                        status
                    )
                );
        }

        protected virtual void OnFileUnzipping(string file)
        {
            FileUnzipping?.Invoke
                (
                    this,
                    new OperationChangedEventArgs
                        (
                            file,
                            OperationStatus.Unzipping
                    )
                );
        }

        protected virtual void OnFileCopying(string fileName)
        {
            FileCopying?.Invoke
                (
                    this,
                    new OperationChangedEventArgs
                        (
                            fileName,
                            OperationStatus.Copying
                    )
                );
        }

        protected virtual ApplicationInfo FindApplication(string guid, Version assemblyLastVersion)
        {
            var applications = allApplications.Where
                (
                    app =>
                    {
                        return app.Guid.Equals(guid, StringComparison.InvariantCultureIgnoreCase)
                            && Version.TryParse(app.Version.Version, out var appVersion)
                            && appVersion > assemblyLastVersion;
                    }
                )
                .OrderByDescending(x => Version.Parse(x.Version.Version))
                .ToArray();

            var applicationInfo = applications.FirstOrDefault();
            if (applicationInfo == null) return null;

            // This writes onto the shared ApplicationInfo object held in allApplications, so a
            // later call replaces the list it carries.
            applicationInfo.VersionsSinceLastUpdate = applications.Select
                (
                    x => x.Version
                )
                .ToArray();

            return applicationInfo;
        }

        protected virtual async Task<string> DownloadApplicationAsync(ApplicationInfo appInfo)
        {
            if (appInfo == null)
            {
                throw new ArgumentNullException(typeof(ApplicationInfo).ToString());
            }

            var tempDir = new DirectoryInfo(AppPaths.GetAppDataDirectory());

            if (!tempDir.Exists)
            {
                tempDir.Create();
            }

            // The file is named after its expected hash, so each version gets its own file in the
            // download directory.
            var fileName = Path.Combine(tempDir.FullName, appInfo.Version.Md5hash);
            using(new OperationScope(operation, OperationStatus.Downloading))
            {
                try
                {
                    using (var webClient = new WebClient())
                    using (var stream = await webClient.OpenReadTaskAsync(AppPaths.ResolveUrl(appInfo.Version.Path)))
                    {
                        // Total size for percentage reporting comes from the Content-Length
                        // response header.
                        var responseLength = Convert.ToInt32(webClient.ResponseHeaders["Content-Length"]);
                        using (var fileStream = new FileStream(fileName, FileMode.Create))
                        {
                            int bytesRead;
                            var totalBytesRead = 0;
                            var data = new byte[4096];
                            
                            do
                            {
                                // The loop writes and reports even for the final zero-byte read,
                                // so the last progress report repeats the full percentage before
                                // the loop exits.
                                bytesRead = await stream.ReadAsync(data, 0, data.Length);
                                fileStream.Write(data, 0, bytesRead);
                                
                                totalBytesRead += bytesRead;
                                // Example: after 4096 of 16384 bytes, 4096 / 16384 * 100 gives 25.
                                var percent = (double)totalBytesRead / responseLength * 100;
                                OnProgressChanged((int)percent);
                                
                            } 
                            while (bytesRead > 0);
                            data = null;
                        }
                    }

                    return fileName;
                }
                catch
                {
                    throw new UpdaterException(UpdaterError.DownloadingFailed);
                }
            }

        }

        private bool IsSignedWithApplicationCertificate(FileInfo file)
        {
            try
            {
                // CreateFromSignedFile reads the Authenticode signer certificate; the two
                // certificates match when their hash strings are equal.
                return X509Certificate.CreateFromSignedFile(file.FullName).GetCertHashString() == applicationCertificate.GetCertHashString();
            }
            catch (Exception)
            {
                // An unsigned or unreadable file has no signature to match.
                return false;
            }
        }

        protected virtual Task<string> ComputeFileHashAsync(string file)
        {
            return Task.Run(()=> 
            {
                try
                {
                    using (var stream = new FileStream(file, FileMode.Open))
                    {

                        var md5 = new MD5CryptoServiceProvider();
                        var md5data = md5.ComputeHash(stream);
                        var builder = new StringBuilder();
                        // Each of the 16 MD5 bytes becomes two lowercase hex digits, giving a
                        // 32-character string.
                        for (var i = 0; i < md5data.Length; i++)
                        {
                            builder.Append(md5data[i].ToString("x2"));
                        }

                        return builder.ToString();
                    }
                }
                catch
                {
                    throw new UpdaterException(UpdaterError.ComputingHashingFailed);
                }
            });
        }

        private async Task<DirectoryInfo> UnpackFile(string zipFile)
        {
            using(new OperationScope(operation, OperationStatus.Unzipping))
            {
                try
                {
                    var tempDir = new DirectoryInfo(AppPaths.GetUnpackDirectory());
                    if (!tempDir.Exists)
                    {
                        tempDir.Create();
                    }

                    // A trailing separator is added so that the prefix check below cannot match a
                    // sibling directory whose name merely starts with the same text.
                    var basePath = Path.GetFullPath(tempDir.FullName);
                    if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    {
                        basePath += Path.DirectorySeparatorChar;
                    }

                    using (var fileStream = File.OpenRead(zipFile))
                    using (var archive = new ZipArchive(fileStream))
                    {
                        foreach (var entry in archive.Entries)
                        {
                            // Entries with an empty Name are directory entries, since Name is the
                            // text after the last slash; they are skipped and folders are created
                            // from file paths instead.
                            if(string.IsNullOrWhiteSpace(entry.Name))continue;

                            OnFileUnzipping(entry.Name);

                            // Archive separators are converted to backslashes, and the combined
                            // path is normalized so any ".." segments are resolved before the
                            // check below.
                            var unzipFile = Path.GetFullPath(Path.Combine(tempDir.FullName, entry.FullName.Replace("/", @"\")));
                            // Any entry that would land outside the unpack directory aborts the
                            // whole unpack.
                            if (!unzipFile.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                            {
                                throw new UpdaterException(UpdaterError.UnzippingFailed);
                            }

                            // Strips the file name from the entry path. Example: "bin/app.dll" has
                            // Name "app.dll", leaving folder "bin/".
                            var folder = entry.FullName.Remove(entry.FullName.LastIndexOf(entry.Name));
                            if (!string.IsNullOrWhiteSpace(folder))
                            {
                                Directory.CreateDirectory(Path.Combine(tempDir.FullName, folder));
                            }

                            using (var streamFile = File.Create(unzipFile))
                            using (var stream = entry.Open())
                            {
                                int bytesRead;
                                var totalBytesRead = 0;
                                var data = new byte[4096];

                                do
                                {
                                    bytesRead = await stream.ReadAsync(data, 0, data.Length);
                                    await streamFile.WriteAsync(data, 0, bytesRead);
                                    totalBytesRead += bytesRead;

                                    // Percent is per entry, so progress restarts from zero for
                                    // each file in the archive.
                                    var percent = (double)totalBytesRead / entry.Length *100;
                                    OnProgressChanged((int)percent);
                                    
                                } 
                                while (bytesRead > 0);

                                await streamFile.FlushAsync();
                                data = null;
                            }
                        }
                    }

                    return tempDir;
                }
                catch
                {
                    throw new UpdaterException(UpdaterError.UnzippingFailed);
                }
            }
        }

        /// <summary>
        /// Copies the files in a directory first, then recurses into each subdirectory; every
        /// nested call opens its own Copying scope.
        /// </summary>
        protected virtual async Task CopyDirectoryAsync(DirectoryInfo unpackedDir)
        {
            using(new OperationScope(operation, OperationStatus.Copying))
            {
                foreach (var file in unpackedDir.GetFiles())
                {
                    await CopyFileAsync(file);
                }

                foreach (var directory in unpackedDir.GetDirectories())
                {
                    await CopyDirectoryAsync(directory);
                }
            }
        }
        protected async Task CopyFileAsync(FileInfo file)
        {
            try
            {
                // Target paths are built by cutting the unpack directory prefix out of the file's
                // full path, so the result is relative and File.Create resolves it against the
                // process's current directory.
                var tempDir = AppPaths.GetUnpackDirectory() + @"\";
                // Example: "<unpack>\bin\app.dll" becomes "bin\app.dll", giving target directory
                // "bin\".
                var targetPath = file.FullName.Remove(file.FullName.IndexOf(tempDir), tempDir.Length);
                var targetDirectory = targetPath.Remove(targetPath.LastIndexOf(file.Name));
                // A file at the top of the unpack directory has an empty target directory, so
                // nothing is created for it.
                if (!Directory.Exists(targetDirectory) && !string.IsNullOrWhiteSpace(targetDirectory))
                {
                    Directory.CreateDirectory(targetDirectory);
                }

                using (var stream = file.OpenRead())
                using (var streamFile = File.Create(targetPath))
                {
                    OnFileCopying(file.Name);

                    var bytesRead = 0;
                    var totalBytesRead = 0;
                    var data = new byte[4096];

                    do
                    {
                        bytesRead = await stream.ReadAsync(data, 0, data.Length);
                        await streamFile.WriteAsync(data, 0, bytesRead);
                        totalBytesRead += bytesRead;

                        var percent = (double)totalBytesRead / file.Length * 100;
                        OnProgressChanged((int)percent);
                    }
                    while (bytesRead > 0);

                    await streamFile.FlushAsync();
                    data = null;
                }
            }
            catch
            {
                throw new UpdaterException(UpdaterError.CopyingFailed);
            }
        }

        /// <summary>
        /// Deletes the download directory recursively and ignores any error, so a locked or missing
        /// directory does not stop initialization or disposal.
        /// </summary>
        private void DeleteDirectory()
        {
            var directory = new DirectoryInfo(AppPaths.GetAppDataDirectory());
            try
            {
                if (directory.Exists)
                {
                    directory.Delete(true);
                }
            }
            catch
            {
            }
        }
    }
}
