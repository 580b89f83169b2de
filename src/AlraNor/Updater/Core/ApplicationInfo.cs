using System.Xml.Serialization;

namespace AlraNor.Updater.Core
{
    /// <summary>
    /// One &lt;application&gt; of the update server's list: a program's GUID and one published
    /// version of it (the list holds one element per version).
    /// </summary>
    public class ApplicationInfo
    {
        [XmlAttribute("guid")]
        public string Guid { get; set; }

        [XmlElement("version")]
        public ApplicationVersion Version { get; set; }

        /// <summary>
        /// Not part of the list: the updater fills it with every newer version, newest first.
        /// </summary>
        [XmlIgnore]
        public ApplicationVersion[] VersionsSinceLastUpdate { get; set; }
    }
}
