/*
 * Holds the application's persisted options as a data contract, with a default for each. Init
 * supplies the defaults. It runs from the constructor and, through the OnDeserializing callback,
 * before a stored document is read, so members missing from a file keep their defaults instead of
 * zero or null. Clone hands out shallow copies, so callers can change their copy without touching
 * the stored one.
 */
using System.Runtime.Serialization;

using AlraNor.Entities;

namespace AlraNor.Settings
{
    /// <summary>
    /// The contract Name and each DataMember Name set the XML element names. Renaming a C# property
    /// keeps existing files readable, but changing one of these Name strings does not.
    /// </summary>
    [DataContract(Name = "Settings")]
    public class SettingsModel
    {
        [DataMember(Name = "AutomaticUpdates")]
        public bool AutomaticUpdatingEnabled { get; set; }

        [DataMember(Name = "Logging")]
        public bool IsAdvancedLoggingEnabled { get; set; }

        [DataMember(Name = "Database")]
        public DatabaseType Database { get; set; }

        [DataMember(Name = "DisableWarnings")]
        public bool DisableWarnings { get; set; }

        [DataMember(Name = "IsFirstLaunch")]
        public bool IsFirstLaunch { get; set; }

        [DataMember(Name = "UsePlayerId")]
        public bool UsePlayerId { get; set; }
        
        [DataMember(Name = "ExtraLogging")]
        public bool IsExtraLoggingEnabled { get; set; }

        [DataMember(Name = "PlayerIdPrefix")]
        public string PlayerIdPrefix { get; set; }

        [DataMember(Name = "OutputFormat")]
        public OutputFormat OutputFormat { get; set; }

        [DataMember(Name = "OutputSubFormat")]
        public EnumPokerSites OutputSubFormat { get; set; }

        [DataMember(Name = "CenterScreen")]
        public bool CenterScreen { get; set; }

        [DataMember(Name = "MultipleInstancesFirstLaunch")]
        public bool MultipleInstancesFirstLaunch { get; set; }

        [DataMember(Name = "Version")]
        public string Version { get; set; }

        /// <summary>
        /// Root address of the update server; the list and the packages are resolved against it.
        /// </summary>
        [DataMember(Name = "UpdateBaseUrl")]
        public string UpdateBaseUrl { get; set; }

        /// <summary>
        /// Has no DataMember attribute, so this contract neither writes nor reads it. After loading
        /// it stays false, because Init does not set it either.
        /// </summary>
        public bool MultiVersion { get; set; }
        
        public SettingsModel()
        {
            Init();
        }

        /// <summary>
        /// Shallow member-wise copy: reassigning a property on the copy leaves the original
        /// unchanged.
        /// </summary>
        public SettingsModel Clone()
        {
            return (SettingsModel)MemberwiseClone();
        }
        
        [OnDeserializing]
        void OnDeserializing(StreamingContext context)
        {
            Init();
        }

        void Init()
        {
            AutomaticUpdatingEnabled = true;
            IsAdvancedLoggingEnabled = true;
            DisableWarnings = false;
            IsFirstLaunch = true;
            UsePlayerId = false;
            PlayerIdPrefix = string.Empty;
            IsExtraLoggingEnabled = false;
            Database = DatabaseType.DH;
            OutputFormat = OutputFormat.IPoker;
            OutputSubFormat = EnumPokerSites.PPPoker;
            CenterScreen = true;
            MultipleInstancesFirstLaunch = true;
            UpdateBaseUrl = "https://203.0.113.10/";
        }
    }
}
