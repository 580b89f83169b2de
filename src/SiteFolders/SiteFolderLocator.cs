using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClientPaths;

namespace SiteFolders
{
    /// <summary>
    /// Hand folders per poker site.
    /// </summary>
    internal static class SiteFolderLocator
    {
        /// <summary>
        /// The site's record infos, each with the full path of its folder: the per-site folder
        /// that XmlSnapshotStore.PrepareFolders creates.
        /// </summary>
        public static IEnumerable<Tuple<PokerSiteRecordInfo, ClientPath>> GetSiteFolders(EnumPokerSites site)
        {
            return PokerSiteRecordInfo.GetPokerSiteRecordInfoDic()
                .Where(kv => kv.Key == site)
                .Select(kv => Tuple.Create(kv.Value, new ClientPath { Path = Path.GetFullPath(Path.Combine(Localization.StringTable.GetString(18832), kv.Value.GetFileName())) }));
        }
    }
}
