/*
 * Saves incoming XML snapshots as one file per file key in a snapshot folder, merging each one
 * into any existing file. Receive builds the file path, and LoadDocument returns a cached document
 * or parses the file on disk. With no usable document, the snapshot XML is written out as it is.
 * Otherwise UpdateNode copies the text of five fixed nodes from the snapshot, and the hand node is
 * appended if that hand id is absent. The merged document is then cached and rewritten. A static
 * dictionary keyed by file path holds the merged documents, ClearCache empties it, and errors are
 * logged rather than thrown.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Localization;
using Notifications;
using AlraNor.Common.Log;
using AlraNor.Entities;
using XmlSnapshotModels;

namespace SnapshotStorage
{
    /// <summary>
    /// xml增改查
    /// </summary>
    internal class XmlSnapshotStore : CaptureService, INotificationSink
    {
        /// <summary>
        /// Instance lock serializing folder creation, saves and cache clearing made through this
        /// object.
        /// </summary>
        private readonly object lockObj = new object();
        /// <summary>
        /// Merged documents keyed by full file path, filled only after an existing file is updated,
        /// so a file saved for the first time is parsed from disk on its next save.
        /// </summary>
        private static readonly Dictionary<string, XmlDocument> dicDocument = new Dictionary<string, XmlDocument>();

        /// <summary>
        /// 创建所需的文件夹
        /// </summary>
        public void PrepareFolders()
        {
            lock (lockObj)
            {
                CreateDirExist(StringTable.GetString(18802));
                CreateSiteDirs();
            }
        }

        private void CreateSiteDirs()
        {
            // One folder per site record, named by its file name, under a separate base folder
            // entry.
            foreach (KeyValuePair<EnumPokerSites, PokerSiteRecordInfo> kv in PokerSiteRecordInfo.GetPokerSiteRecordInfoDic())
            {
                CreateDirExist(Path.Combine(StringTable.GetString(18832), kv.Value.GetFileName()));
            }
        }

        /// <summary>
        /// 保存文件
        /// </summary>
        public void Receive(XmlSnapshot snapshot)
        {
            // Null snapshots are ignored without logging.
            if (snapshot == null)
            {
                return;
            }

            lock (lockObj)
            {
                string strFileName = Path.Combine(StringTable.GetString(18802), string.Format(StringTable.GetString(18868), snapshot.FileKey, StringTable.GetString(18886)));

                try
                {
                    // Checked again on each save, so a folder removed after PrepareFolders is
                    // recreated before writing.
                    CreateDirExist(StringTable.GetString(18802));
                    XmlDocument doc = LoadDocument(strFileName);

                    #region 新文件

                    // Null means no cache entry and either no file or one that failed to parse; in
                    // the second case the unreadable file is overwritten with the snapshot.
                    if (doc == null)
                    {
                        File.WriteAllText(strFileName, snapshot.Document.InnerXml);
                        LogProvider.Log.Info(this, $"保存{snapshot.HandId}信息，保存路径为：{strFileName}");
                        return;
                    }

                    #endregion

                    #region 已有文件

                    // The incoming snapshot; the document loaded from disk is doc.
                    XmlDocument snapshotDoc = snapshot.Document;
                    snapshotDoc.PreserveWhitespace = true;

                    // Taken from the snapshot before merging; it is copied into the stored
                    // document only when that hand is missing there.
                    XmlNode handNode = snapshotDoc.SelectSingleNode(StringTable.GetString(18950));

                    // Nodes absent from either document, or empty in the snapshot, keep their
                    // stored values.
                    UpdateNode(snapshotDoc, doc, StringTable.GetString(18966));
                    UpdateNode(snapshotDoc, doc, StringTable.GetString(18984));
                    UpdateNode(snapshotDoc, doc, StringTable.GetString(19012));
                    UpdateNode(snapshotDoc, doc, StringTable.GetString(19036));
                    UpdateNode(snapshotDoc, doc, StringTable.GetString(19054));

                    //没有这个牌桌时添加进去
                    if (!HasHandNode(doc, snapshot.HandId))
                    {
                        // ImportNode with a deep copy is needed because a node owned by one
                        // XmlDocument cannot be appended to another.
                        doc.DocumentElement.AppendChild(doc.ImportNode(handNode, true));
                    }

                    // Caching lets later snapshots for the same file skip parsing.
                    dicDocument[strFileName] = doc;
                    File.WriteAllText(strFileName, doc.InnerXml);
                    LogProvider.Log.Info(this, $"更新{snapshot.HandId}信息，保存路径为：{strFileName}");

                    #endregion
                }
                catch (System.Exception ex)
                {
                    LogProvider.Log.Error(this, $"保存文件：{strFileName}出错", ex);
                }
            }
        }

        /// <summary>
        /// 清空缓存
        /// </summary>
        public void ClearCache()
        {
            lock (lockObj)
            {
                dicDocument.Clear();
            }
        }

        /// <summary>
        /// 创建路径
        /// </summary>
        /// <param name="path"></param>
        private static void CreateDirExist(string path)
        {
            // Existing directories are left as they are, and creation failures are logged only.
            if (Directory.Exists(path))
            {
                return;
            }
            try
            {
                Directory.CreateDirectory(path);
                LogProvider.Log.Info(typeof(XmlSnapshotStore), $"创建路径成功，路径：{path}");
            }
            catch (System.Exception ex)
            {
                LogProvider.Log.Error(typeof(XmlSnapshotStore), $"创建路径失败，路径：{path}", ex);
            }
        }

        private XmlDocument LoadDocument(string path)
        {
            // A cached document wins over the disk content, so external edits to a cached file are
            // not seen until ClearCache runs.
            if (dicDocument.ContainsKey(path))
            {
                return dicDocument[path];
            }

            if (File.Exists(path))
            {
                try
                {
                    // PreserveWhitespace keeps the original formatting when the document is
                    // written back through InnerXml.
                    XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
                    doc.Load(path);
                    return doc;
                }
                catch (System.Exception ex)
                {
                    // Malformed XML falls through to return null, which Receive treats as a new
                    // file.
                    LogProvider.Log.Error(this, $"加载文件：{path}出错，存在xml格式问题", ex);
                }
            }

            return null;
        }

        /// <summary>
        /// 节点内容不同时，用新文档的内容更新老文档的节点
        /// </summary>
        /// <param name="newDoc">新文件doc</param>
        /// <param name="oldDoc">老文件doc</param>
        /// <param name="xPath">XPath</param>
        private static void UpdateNode(XmlDocument newDoc, XmlDocument oldDoc, string xPath)
        {
            XmlNode newNode = newDoc.SelectSingleNode(xPath);
            XmlNode oldNode = oldDoc.SelectSingleNode(xPath);

            //如果节点存在将新节点的内容赋给老节点
            if (newNode != null && oldNode != null && string.IsNullOrEmpty(newNode.InnerText) == false)
            {
                // Ordinal comparison, so old "3" and new "3" leave the node untouched, while a new
                // "" never reaches here and keeps the old text.
                if (!newNode.InnerText.Equals(oldNode.InnerText, System.StringComparison.Ordinal))
                {
                    oldNode.InnerText = newNode.InnerText;
                }
            }
        }

        private static bool HasHandNode(XmlDocument doc, string handId)
        {
            // The hand id is placed into an XPath format string. The node counts as present if
            // at least one match exists.
            string xPath = string.Format(StringTable.GetString(19336), handId);
            return doc.SelectSingleNode(xPath) != null;
        }
    }
}
