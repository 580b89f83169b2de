/*
 * Maps an XML applications root holding repeated application elements onto an ApplicationInfo
 * array.
 */
using System.Xml.Serialization;

namespace AlraNor.Updater.Core
{
    [XmlRoot("applications")]
    public class ApplicationsInfo
    {
        [XmlElement("application")]
        public ApplicationInfo[] ApplicationInfo { get; set; }
    }
}
