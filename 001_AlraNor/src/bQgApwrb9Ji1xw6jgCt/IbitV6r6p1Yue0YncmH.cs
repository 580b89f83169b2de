using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClientPaths;

namespace bQgApwrb9Ji1xw6jgCt
{
    /// <summary>
    /// Hand folders per poker site.
    /// </summary>
    internal static class IbitV6r6p1Yue0YncmH
    {
        /// <summary>
        /// The site's record infos, each with the full path of its folder: the per-site folder
        /// that XmlSnapshotStore.PrepareFolders creates.
        /// </summary>
        public static IEnumerable<Tuple<PokerSiteRecordInfo, ClientPath>> sZcPJ8lKAi(EnumPokerSites site)
        {
            return PokerSiteRecordInfo.GetPokerSiteRecordInfoDic()
                .Where(kv => kv.Key == site)
                .Select(kv => Tuple.Create(kv.Value, new ClientPath { Path = Path.GetFullPath(Path.Combine(Localization.StringTable.GetString(18832), kv.Value.GetFileName())) }));
        }
    }
}
