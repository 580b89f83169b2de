using AlraNor.Common.Linq;
using AlraNor.Common.Log;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;

namespace ConfigXmlPatches {
  internal class LauncherConfigPatch : IConfigPatch {
    private static readonly string[] AttributesToReset;
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsApplied() {
      string configPath = AppPaths.GetRoamingConfigPath();
      if (!File.Exists(configPath)) {
        LogProvider.Log.Error(this, Localization.StringTable.GetString(24886) + configPath + Localization.StringTable.GetString(7376));
        return true;
      }
      XmlDocument document = new XmlDocument();
      // With no resolver, loading never fetches external DTDs or entities.
      document.XmlResolver = null;
      document.Load(configPath);
      return document.SelectSingleNode(Localization.StringTable.GetString(24978)) != null;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Apply() {
      XmlNode settingsNode;
      string configPath = AppPaths.GetRoamingConfigPath();
      if (!File.Exists(configPath)) {
        LogProvider.Log.Error(this, Localization.StringTable.GetString(24886) + configPath + Localization.StringTable.GetString(7376));
        return;
      }
      XmlDocument document = new XmlDocument();
      document.XmlResolver = null;
      document.Load(configPath);
      XmlNode patchNode = document.SelectSingleNode(Localization.StringTable.GetString(24978));
      // If the patch node is already there, the method returns early, so running it twice leaves a
      // single entry.
      if (patchNode != null)
        return;
      XmlNode parentNode = document.SelectSingleNode(Localization.StringTable.GetString(25088));
      // The parent element is created under the root when it is absent, so the new node always has
      // a place to go.
      if (parentNode == null) {
        parentNode = document.CreateNode(XmlNodeType.Element, Localization.StringTable.GetString(25146), string.Empty);
        document.DocumentElement.AppendChild(parentNode);
      }
      patchNode = document.CreateNode(XmlNodeType.Element, Localization.StringTable.GetString(25182), string.Empty);
      XmlAttribute valueAttribute = document.CreateAttribute(Localization.StringTable.GetString(25192));
      valueAttribute.Value = Localization.StringTable.GetString(25206);
      XmlAttribute keyAttribute = document.CreateAttribute(Localization.StringTable.GetString(25232));
      keyAttribute.Value = Localization.StringTable.GetString(25242);
      // The key attribute is appended before the value attribute, and this sets their order in the
      // saved XML.
      patchNode.Attributes.Append(keyAttribute);
      patchNode.Attributes.Append(valueAttribute);
      parentNode.AppendChild(patchNode);
      // There is no null check: if the target node is missing, AppendChild throws and the file is
      // left unsaved.
      XmlNode targetNode = document.SelectSingleNode(Localization.StringTable.GetString(25292));
      using (Stream resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(Localization.StringTable.GetString(25332))) {
        XmlDocument resourceDocument = new XmlDocument();
        resourceDocument.Load(resourceStream);
        // ImportNode is required because a node from resourceDocument cannot be appended to
        // another document directly.
        XmlNode importedNode = document.ImportNode(resourceDocument.DocumentElement, true);
        targetNode.AppendChild(importedNode);
      }
      settingsNode = document.SelectSingleNode(Localization.StringTable.GetString(25470));
      if (settingsNode != null)
        AttributesToReset.ForEach(attribute => {
          if (settingsNode.Attributes[attribute] == null)
            return;
          settingsNode.Attributes[attribute].Value = Localization.StringTable.GetString(49514);
        });
      // Everything is saved in one write at the end, so a failure earlier leaves the file
      // unchanged.
      document.Save(configPath);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    static LauncherConfigPatch() {
      AttributesToReset = new string[] { Localization.StringTable.GetString(25542), Localization.StringTable.GetString(25550), Localization.StringTable.GetString(25562), Localization.StringTable.GetString(25574), Localization.StringTable.GetString(25586), Localization.StringTable.GetString(25598), Localization.StringTable.GetString(25610), Localization.StringTable.GetString(25622), Localization.StringTable.GetString(25634) };
    }
  }
}
