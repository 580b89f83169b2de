/*
 * Registers two folders in the auto-import setting of an XML settings file, then lifts those
 * folders from an excluded-folder list. A caller is expected to run CheckRequirement before
 * Install, since installing is refused while a process matching TargetProcessName is running.
 * Install locates the file through GetSettingsFilePath and keeps a backup copy. It then rebuilds a
 * pipe-separated attribute from the entries produced by CreateFolders. All members are virtual, so
 * a subclass can replace the settings strings, the path lookup, the process check or the folder
 * set.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using ClientPaths;
using PathLocations;
using AlraNor.Common.Extensions;
using AlraNor.Common.Log;
using AlraNor.Common.Resources;
using AlraNor.Entities;

namespace AutoImportSetup
{
    internal class AutoImportInstaller : IDatabaseInstaller
    {

        #region Settings

        /// <summary>
        /// Format string with three placeholders: the folder path, its length value and
        /// FolderOption, in that order (see the Select in Install).
        /// </summary>
        protected virtual string FolderLineFormat => Localization.StringTable.GetString(26268);

        protected virtual string TargetProcessName => Localization.StringTable.GetString(20698);

        protected virtual string NotRunningResourceKey => Localization.StringTable.GetString(26324);

        protected virtual string LogPrefix => Localization.StringTable.GetString(20562);

        protected virtual string FolderOption => Localization.StringTable.GetString(26392);

        #endregion

        /// <summary>
        /// Returns false and fills the dialog's notification while a matching process is found; the
        /// dialog is left untouched otherwise.
        /// </summary>
        public virtual bool CheckRequirement(MessageDialog dialog)
        {
            if (IsPokerClientRunning())
            {
                dialog.Notification = CommonResourceManager.Instance.GetResourceString(NotRunningResourceKey);
                return false;
            }

            return true;
        }

        #region IDatabaseInstaller implementation

        /// <summary>
        /// Returns null both when the settings file is missing and after a successful save; XML or
        /// file errors are not caught and propagate to the caller.
        /// </summary>
        public virtual MessageDialog Install()
        {
            LogProvider.Log.Info(this, Localization.StringTable.GetString(25648) + LogPrefix + Localization.StringTable.GetString(25670));

            // No file means nothing to merge into, so the installer only logs a warning and stops
            // without creating one.
            string settingsPath = GetSettingsFilePath();
            if (!File.Exists(settingsPath))
            {
                LogProvider.Log.Warn(this, Localization.StringTable.GetString(25694) + settingsPath + Localization.StringTable.GetString(25736));
                return null;
            }

            // Any existing file at the backup path is replaced by a copy of the settings file
            // before that file is rewritten.
            string backupPath = settingsPath + Localization.StringTable.GetString(25806);
            if (File.Exists(backupPath))
            {
                File.Delete(backupPath);
            }
            // The copy is taken before the document is loaded, so the backup holds the file
            // exactly as it was before this run.
            File.Copy(settingsPath, backupPath);

            XmlDocument doc = new XmlDocument();
            // With no resolver, Load does not fetch external resources such as DTDs referenced by
            // the file.
            doc.XmlResolver = null;
            doc.Load(settingsPath);

            XmlNode autoImport = doc.SelectSingleNode(Localization.StringTable.GetString(25818));

            // When the auto-import node is absent, it is created, along with its parent options
            // node if that is also missing, so the attribute logic below always has a node to work
            // on.
            if (autoImport == null)
            {
                XmlNode options = doc.SelectSingleNode(Localization.StringTable.GetString(25934));
                if (options == null)
                {
                    options = doc.CreateNode(XmlNodeType.Element, Localization.StringTable.GetString(25988), string.Empty);
                    XmlAttribute optionAttr = doc.CreateAttribute(Localization.StringTable.GetString(26006));
                    optionAttr.Value = Localization.StringTable.GetString(26018);
                    options.Attributes.Append(optionAttr);
                    doc.DocumentElement.AppendChild(options);
                }

                autoImport = doc.CreateNode(XmlNodeType.Element, Localization.StringTable.GetString(25232), string.Empty);
                XmlAttribute autoImportAttr = doc.CreateAttribute(Localization.StringTable.GetString(26006));
                autoImportAttr.Value = Localization.StringTable.GetString(26034);
                autoImport.Attributes.Append(autoImportAttr);
                // The new node becomes the first child of options; if options has no children,
                // FirstChild is null and InsertBefore appends it instead.
                options.InsertBefore(autoImport, options.FirstChild);
            }

            // A missing folder attribute is created empty, which the split below turns into an
            // empty array.
            XmlAttribute handHandlerFolderAttr = autoImport.Attributes[Localization.StringTable.GetString(25192)];

            if (handHandlerFolderAttr == null)
            {
                handHandlerFolderAttr = doc.CreateAttribute(Localization.StringTable.GetString(25192));
                autoImport.Attributes.Append(handHandlerFolderAttr);
            }

            //Split the concated string into single values
            string[] handHandlerFolder = string.IsNullOrWhiteSpace(handHandlerFolderAttr.Value) ? new string[0] : handHandlerFolderAttr.Value.Split(new char[] { '|' });

            // Folder entries are built before matching so that each one carries both its path and
            // its length value.
            var autoImportFoldersToAdd = CreateFolders();

            // An existing entry is dropped when it contains, ignoring case, both the folder's
            // length as text and its path. For example, an entry holding the default path and "16"
            // is removed, while one holding only the path is kept.
            string[] valuesToBeDeleted = (from autoImportFolder in handHandlerFolder
                                          from autoImportFolderToAdd in autoImportFoldersToAdd
                                          where autoImportFolder.ContainsIgnoreCase(autoImportFolderToAdd.GetLength().ToString()) && autoImportFolder.ContainsIgnoreCase(autoImportFolderToAdd.Path)
                                          select autoImportFolder).ToArray();

            //remove all installed folders
            handHandlerFolder = handHandlerFolder.Except(valuesToBeDeleted).ToArray();

            // Each folder is appended as a freshly formatted entry, so rerunning Install replaces
            // the earlier entries rather than duplicating them, provided they still match the test
            // above.
            string[] valuesToBeAdded = autoImportFoldersToAdd.Select(autoImportFolderToAdd =>
                string.Format(FolderLineFormat, autoImportFolderToAdd.Path, autoImportFolderToAdd.GetLength(), FolderOption)).ToArray();

            // With existing entries "X|Y", where X matches a folder, the result is Y followed by
            // the default folder's entry and then the client folder's entry.
            handHandlerFolder = handHandlerFolder.Length != 0 ? handHandlerFolder.Concat(valuesToBeAdded).ToArray() : valuesToBeAdded;

            //Turn it back into a concated string
            handHandlerFolderAttr.Value = string.Join(Localization.StringTable.GetString(26072), handHandlerFolder);

            XmlNode excludedFolder = doc.SelectSingleNode(Localization.StringTable.GetString(26078));
            if (excludedFolder != null)
            {
                XmlAttribute excludedFolderAttr = excludedFolder.Attributes[Localization.StringTable.GetString(25192)];
                if (excludedFolderAttr != null)
                {
                    // Unlike the auto-import test, this uses whole-value, case-insensitive
                    // equality with the folder path, so only exact path entries are removed.
                    string[] excludedFolderAttrValues = excludedFolderAttr.Value.Split(new char[] { '|' }).ToArray();

                    string[] removeExcludedFolders = (from excludedFolderValue in excludedFolderAttrValues
                                                      from autoImportFolderToAdd in autoImportFoldersToAdd
                                                      where excludedFolderValue.Equals(autoImportFolderToAdd.Path, StringComparison.OrdinalIgnoreCase)
                                                      select excludedFolderValue).ToArray();

                    // Except also collapses duplicate values that remain in the excluded list.
                    excludedFolderAttrValues = excludedFolderAttrValues.Except(removeExcludedFolders).ToArray();
                    excludedFolderAttr.Value = string.Join(Localization.StringTable.GetString(26072), excludedFolderAttrValues);
                }
            }

            doc.Save(settingsPath);
            LogProvider.Log.Info(this, LogPrefix + Localization.StringTable.GetString(26208));
            return null;
        }

        #endregion

        protected virtual bool IsPokerClientRunning()
        {
            // The match is a case-sensitive substring test on the process name, so any process
            // whose name contains the target counts.
            var pokerProcess = Process.GetProcesses().FirstOrDefault(p => p.ProcessName.Contains(TargetProcessName));

            if (pokerProcess != null)
            {
                return true;
            }

            return false;
        }

        protected virtual string GetSettingsFilePath()
        {
            return AppPaths.GetRoamingConfigPath();
        }

        protected virtual ClientPath CreateDefaultFolder()
        {
            // The default folder sits beside the entry assembly's executable.
            string path = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            ClientPath defaultFolder = new ClientPath();
            defaultFolder.SetLength(16L);
            defaultFolder.Path = Path.Combine(path, Localization.StringTable.GetString(18802));
            return defaultFolder;
        }

        /// <summary>
        /// Returns the default folder first and the client folder second; this order is kept in the
        /// rebuilt attribute.
        /// </summary>
        protected virtual ClientPath[] CreateFolders()
        {
            // Only the first folder returned by the locator is used, and its Item2 supplies the
            // path.
            var ppsSite = SiteFolders.SiteFolderLocator.GetSiteFolders(EnumPokerSites.PPPoker).FirstOrDefault();
            var defaultFolder = CreateDefaultFolder();
            ClientPath clientFolder = new ClientPath();
            clientFolder.SetLength(33554432L);
            clientFolder.Path = ppsSite.Item2.Path;
            return new ClientPath[] { defaultFolder, clientFolder };
        }
    }
}
