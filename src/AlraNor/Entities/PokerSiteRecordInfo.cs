using System.Collections.Generic;

namespace AlraNor.Entities
{
    /// <summary>
    /// Where a poker site's hand records are kept: the name of its folder.
    /// </summary>
    internal class PokerSiteRecordInfo
    {
        private readonly string fileName;

        private PokerSiteRecordInfo(string fileName)
        {
            this.fileName = fileName;
        }

        public string GetFileName()
        {
            return fileName;
        }

        /// <summary>
        /// Every site, each with its folder named after the site.
        /// </summary>
        public static Dictionary<EnumPokerSites, PokerSiteRecordInfo> GetPokerSiteRecordInfoDic()
        {
            return new Dictionary<EnumPokerSites, PokerSiteRecordInfo>
            {
                { EnumPokerSites.PPPoker, new PokerSiteRecordInfo(EnumPokerSites.PPPoker.ToString()) },
            };
        }
    }
}
