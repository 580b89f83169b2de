using AlraNor.Common.Extensions;
using AlraNor.Common.Log;
using AlraNor.Common.Resources;
using AlraNor.Common.Utils;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace ProcessExclusionChecks {
  internal class ProcessExclusionRule : IDatabaseInstaller {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool CheckRequirement(MessageDialog dialog) {
      // The other tracker must not be running while its settings file is rewritten here. This
      // check blocks until it is closed.
      if (Utils.IsProcessRunning(Localization.StringTable.GetString(24004))) {
        dialog.Notification = CommonResourceManager.Instance.GetResourceString(Localization.StringTable.GetString(24026));
        return false;
      }
      return true;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public MessageDialog Install() {
      LogProvider.Log.Info(this, Localization.StringTable.GetString(24094));
      try {
        string appDirectory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        string executablePath = Path.Combine(appDirectory, Localization.StringTable.GetString(18802));
        // Looks first at a folder on the system drive root, then falls back to Program Files. If
        // neither exists, the catch below logs it.
        string installDirectory = Path.Combine(GetSystemDriveRoot(), Localization.StringTable.GetString(24142), Localization.StringTable.GetString(24004));
        if (!Directory.Exists(installDirectory)) {
          LogProvider.Log.Warn(this, Localization.StringTable.GetString(24172) + installDirectory);
          installDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), Localization.StringTable.GetString(24004));
          if (!Directory.Exists(installDirectory))
            throw new DirectoryNotFoundException(Localization.StringTable.GetString(24240) + installDirectory);
        }
        string settingsDirectory = Path.Combine(installDirectory, Localization.StringTable.GetString(23742));
        if (!Directory.Exists(settingsDirectory)) {
          LogProvider.Log.Warn(this, Localization.StringTable.GetString(24292) + settingsDirectory);
          // An empty settings folder is created so that a fresh settings file can be written into
          // it.
          Directory.CreateDirectory(settingsDirectory);
          LogProvider.Log.Warn(this, Localization.StringTable.GetString(24346) + settingsDirectory);
        }
        string settingsFile = Path.Combine(settingsDirectory, Localization.StringTable.GetString(24396));
        ExclusionStore store;
        byte[] data;
        if (File.Exists(settingsFile)) {
          data = File.ReadAllBytes(settingsFile);
          // A file that fails to deserialize is left untouched rather than overwritten, which
          // keeps the user's other settings intact.
          if (!data.TryDeserialize(out store)) {
            LogProvider.Log.Warn(this, Localization.StringTable.GetString(24426) + settingsFile + Localization.StringTable.GetString(24488));
            return null;
          }
          // The comparison ignores case, so an entry with different casing from an earlier run is
          // not added a second time.
          if (store.ExcludedProcesses.Any(x => x.Equals(executablePath, StringComparison.OrdinalIgnoreCase))) {
            LogProvider.Log.Info(this, Localization.StringTable.GetString(24544) + executablePath);
            return null;
          }
        } else {
          LogProvider.Log.Warn(this, Localization.StringTable.GetString(24426) + settingsFile + Localization.StringTable.GetString(24628));
          // A new store starts with the constructor defaults: Enabled true and empty collections.
          store = new ExclusionStore();
        }
        // Rewriting the file rewrites every field, so the members and numbers of ExclusionStore
        // must keep matching the other tracker's format.
        store.ExcludedProcesses.Add(executablePath);
        using (MemoryStream stream = new MemoryStream()) {
          Serializer.Serialize(stream, store);
          data = stream.ToArray();
        }
        File.WriteAllBytes(settingsFile, data);
        LogProvider.Log.Info(this, Localization.StringTable.GetString(24678) + executablePath + Localization.StringTable.GetString(24766));
      } catch (Exception ex) {
        LogProvider.Log.Error(this, Localization.StringTable.GetString(24812), ex);
      }
      return null;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string GetSystemDriveRoot() => Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.Windows));

    /// <summary>
    /// Mirror of the other tracker's protobuf settings. The ProtoMember numbers are the wire
    /// contract and must not be renumbered.
    /// </summary>
    [ProtoContract]
    public class ExclusionStore {
      [ProtoMember(1)]
      public List<string> ExcludedProcesses;
      [ProtoMember(2)]
      public string DataPath;
      /// <summary>
      /// IsRequired makes protobuf-net write this field even when it is false.
      /// </summary>
      [ProtoMember(3, IsRequired = true)]
      public bool Enabled;
      [ProtoMember(4)]
      public bool ShowWarnings;
      [ProtoMember(5)]
      public string LastMessage;
      [ProtoMember(6)]
      public ConnectionSettings Connection;
      [ProtoMember(7)]
      public Dictionary<PokerRoom, DateTime> LastSeenByRoom;
      [MethodImpl(MethodImplOptions.NoInlining)]
      public ExclusionStore() {
        ExcludedProcesses = new List<string>();
        DataPath = Path.Combine(GetSystemDriveRoot(), Localization.StringTable.GetString(49416));
        Enabled = true;
        LastSeenByRoom = new Dictionary<PokerRoom, DateTime>();
      }
    }

    [ProtoContract]
    public class ConnectionSettings {
      [ProtoMember(1)]
      public string Host;
      [ProtoMember(2)]
      public string Scheme;
      [ProtoMember(3)]
      public int Port;
      [ProtoMember(4)]
      public string Account;
      [MethodImpl(MethodImplOptions.NoInlining)]
      public ConnectionSettings() {
        Host = Localization.StringTable.GetString(49456);
        Scheme = Localization.StringTable.GetString(49478);
        Port = 5432;
        Account = Localization.StringTable.GetString(49498);
      }
    }

    /// <summary>
    /// Enum values are what gets serialized as dictionary keys, so they must stay fixed.
    /// </summary>
    public enum PokerRoom {
      PokerStars = 10,
      IPoker = 13,
    }
  }
}
