/*
 * Holds one snapshot: target file key, XML content and hand id used by the store, plus table and
 * source names.
 */
using System.Xml;

namespace XmlSnapshotModels
{
    /// <summary>
    /// 需要保存的xml信息
    /// </summary>
    internal class XmlSnapshot
    {
        public string FileKey { get; set; }

        public XmlDocument Document { get; set; }

        public string TableName { get; set; }

        public string HandId { get; set; }

        public string SourceName { get; set; }
    }
}
