using System.Runtime.Serialization;

namespace AlraNor.Entities
{
    /// <summary>
    /// One hand as sent to the DH importer service: the serialized hand, its site, table window and
    /// session.
    /// </summary>
    [DataContract]
    public class HandHistoryDto
    {
        [DataMember]
        public string HandText { get; set; }

        [DataMember]
        public EnumPokerSites PokerSite { get; set; }

        [DataMember]
        public string Session { get; set; }

        [DataMember]
        public int WindowHandle { get; set; }
    }
}
