using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;

using AlraNor.Updater.Core;
using App.UpdaterErrors;
using AppUpdates;

namespace UpdateContext
{
    /// <summary>
    /// Downloads the applications XML from the given URL and reads it as
    /// <see cref="ApplicationsInfo"/>; each failing step throws its <see cref="UpdaterError"/>.
    /// </summary>
    internal class UpdateRequest : IUpdateChecker
    {
        public async Task<IEnumerable<ApplicationInfo>> CheckForUpdates(string url)
        {
            // Only absolute URIs pass; a null, relative or malformed url fails before any network
            // call.
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                throw new UpdaterException(UpdaterError.InvalidAppInfoPath);
            }

            byte[] data;
            try
            {
                using (var webClient = new WebClient())
                {
                    data = await webClient.DownloadDataTaskAsync(uri);
                }
            }
            catch
            {
                throw new UpdaterException(UpdaterError.AppInfoLoadingFailed);
            }

            try
            {
                using (var stream = new MemoryStream(data))
                {
                    var info = (ApplicationsInfo)new XmlSerializer(typeof(ApplicationsInfo)).Deserialize(stream);
                    // A document with no application entries yields an empty sequence rather than
                    // null.
                    return info.ApplicationInfo ?? new ApplicationInfo[0];
                }
            }
            catch (InvalidOperationException e) when (e.InnerException is XmlException)
            {
                throw new UpdaterException(UpdaterError.InvalidXmlFormat);
            }
            catch
            {
                throw new UpdaterException(UpdaterError.DeserializingFailed);
            }
        }
    }
}
