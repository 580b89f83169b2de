using System.Xml.Serialization;

namespace AlraNor.Updater.Core
{
    /// <summary>
    /// A published version: its number, the package's path (relative to the update server) and MD5
    /// hash, and its HTML-encoded release notes.
    /// </summary>
    public class ApplicationVersion
    {
        [XmlAttribute("version")]
        public string Version { get; set; }

        [XmlAttribute("path")]
        public string Path { get; set; }

        [XmlAttribute("md5hash")]
        public string Md5hash { get; set; }

        [XmlElement("releaseNotes")]
        public string ReleaseNotes { get; set; }
    }
}
