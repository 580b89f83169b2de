/*
 * Keeps one SettingsModel in memory and persists it as indented UTF-8 XML in settings.xml, a path
 * relative to the process's current directory. Construction loads the file, or writes a default
 * model when the file is missing or unreadable. Access goes through read and write scopes on one
 * static ReaderWriterLockSlim shared by all instances. Values are cloned on the way in and out, so
 * callers never hold the stored object.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Xml;


using AlraNor.Common.Extensions;
using AlraNor.Common.Log;
using AlraNor.Settings;

namespace App.SettingsStore
{
    internal class XmlSettingsStore : ISettingsStore
    {
        private static readonly ReaderWriterLockSlim Sync = new ReaderWriterLockSlim();

        private SettingsModel settings;
       
        public XmlSettingsStore()
        {
            Init();
        }

        public SettingsModel GetSettings()
        {
            using (Sync.Read())
            {
                return settings.Clone();
            }
        }

        public void SaveSettings(SettingsModel value)
        {
            if (value == null)
            {
                return;
            }

            using (Sync.Write())
            {
                // The clone is stored before the file is written, so the in-memory settings change
                // even if the write fails; that failure is only logged.
                settings = value.Clone();

                try
                {
                    DataContractSerializer serializer = new DataContractSerializer(typeof(SettingsModel));
                    using (FileStream fs = File.Open("settings.xml", FileMode.Create))
                    {
                        using (XmlTextWriter writer = new XmlTextWriter(fs, Encoding.UTF8))
                        {
                            writer.Formatting = System.Xml.Formatting.Indented;
                            serializer.WriteObject(writer, settings);
                        }
                    }
                }

                catch (Exception e)
                {
                    LogProvider.Log.Error(this, e);
                }
            }
        }
        
        private void Init()
        {
            try
            {
                // Load returns false both when the file is absent and when it fails to
                // deserialize. In either case a new default model is saved, replacing
                // settings.xml.
                if (Load() == false)
                {
                    SaveSettings(new SettingsModel());
                }
            }

            catch (Exception ex)
            {
                LogProvider.Log.Error(this, nameof(Init), ex);
            }
        }

        private bool Load()
        {
            try
            {
                using (Sync.Write())
                {
                    if (File.Exists("settings.xml"))
                    {
                        using (FileStream fs = File.Open("settings.xml", FileMode.Open))
                        {
                            DataContractSerializer serializer = new DataContractSerializer(typeof(SettingsModel));
                            // Malformed XML or an empty file makes ReadObject throw. The catch
                            // below handles that, so Load returns false.
                            settings = serializer.ReadObject(fs) as SettingsModel;

                            return settings != null;
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                LogProvider.Log.Error(this, "Something wrong deserializing", ex);
            }

            return false;
        }
    }
}
