using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Threading.Tasks;
using HandHistories.Objects.Hand;
using SearchModels;
using Mapping;
using HandModels;
using Installers;
using LicenseStatus;
using App.ProgressEvents;
using App.StatusEvents;
using App.OperationEvents;

namespace HandFormatting {
	internal interface IHandTextConverter {
		string FormatHand (HandSummary hand);
		string FormatHand (HandMapping mapping);
		HandMapping ConvertHand (HandSummary hand);
		void Reset ();
	}
}

namespace PPPokerBase {
	internal interface HandConverterBase {
		bool TryGetHandHistory (PackageEnvelope envelope, IntPtr windowHandle, out HandHistory handHistory);
		bool IsTableActive (PackageEnvelope envelope);
		bool IsTableVisible (PackageEnvelope envelope);
	}
}

namespace SettingsStorage {
	internal interface ISettingsStore {
		void SaveSettings (AlraNor.Settings.SettingsModel settings);
		AlraNor.Settings.SettingsModel GetSettings ();
	}
}

namespace BufferParsing {
	internal interface IBufferParser<T> where T : class {
		bool TryParse (byte[] buffer, int length, out T result);
	}
}

namespace ProcessHooks {
	internal interface WindowLocatorBase {
		IntPtr FindWindow (Process process, PackageEnvelope envelope);
		void ForgetWindow (Process process, PackageEnvelope envelope);
	}
}

namespace Refreshing {
	internal interface IBackupTask {
		void Refresh ();
	}
}

namespace Installation {
	internal interface IDatabaseInstaller {
		bool CheckRequirement (MessageDialog dialog);
		MessageDialog Install ();
	}
}

namespace AlraNor.Views {
	internal static class ViewNames {
		public const string SettingsPopupView = "SettingsPopupView";
		public const string RegistrationPopupView = "RegistrationPopupView";
		public const string NotificationPopupView = "NotificationPopupView";
		public const string UpdatePopupView = "UpdatePopupView";
		public const string DBSelectionView = "DBSelectionView";
	}
}

namespace Options {
	internal enum SettingOption {
		None = 0,
	}
}

namespace Licensing2 {
	internal interface ILicenseManager {
		bool HasActivatedLicense ();
		bool IsHandWithinLicenseLimits (HandHistory handHistory);
		bool RefreshLicenses ();
		bool ActivateSerial (string serial, string licenseEmail);
		string EncryptPayload (string text);
		IEnumerable<ILicenseInfo> GetLicenses ();
		bool IsTrial { get; }
		bool HasExpiringLicense ();
		bool HasValidActivation ();
		bool HasAnyLicense ();
		bool IsUpgradable { get; }
		AlraNor.Licensing.LicenseType? ParseLicenseType (string serial);
	}
}

namespace Intervals {
	internal interface InstanceLauncher {
		void SetInterval (int interval);
	}
}

namespace Capturing {
	internal interface CaptureService : Notifications.INotificationSink {
		void PrepareFolders ();
		void ClearCache ();
	}
}

namespace ServiceContracts {
	internal interface IBackgroundService : IDisposable {
		void AddStoppedHandler (EventHandler handler);
		void RemoveStoppedHandler (EventHandler handler);
		bool IsRunning { get; }
		void Start ();
		void Stop ();
	}
}

namespace Hooks {
	internal interface IHookService : Components.IWorkerHost, ServiceContracts.IBackgroundService, IDisposable {
		void Save (NetworkPackets.UdpPacket packet);
	}
}

namespace Connection {
	internal enum SourceActionType {
		None = 0,
		Ante = 1,
		Post = 2,
		SmallBlind = 3,
		BigBlind = 4,
		Straddle = 5,
		Fold = 6,
		TimeoutFold = 7,
		Check = 8,
		AutoCheck = 9,
		Call = 10,
		Bet = 11,
		Raise = 12,
		ReRaise = 13,
	}
}

namespace UpdateClient {
	internal interface UpdaterBase : IDisposable {
		bool TryGetNewerVersion (string guid, string assemblyPath);
		AlraNor.Updater.Core.ApplicationInfo GetNewerVersion (string guid, string assemblyPath, out bool updateAvailable);
		Task<DirectoryInfo> UpdateAsync (string guid, string applicationPath, bool doNotMoveData);
		Task InitializeAsync (string key = null, X509Certificate2 certificate = null);
		bool IsInitialized { get; }
		event EventHandler<OperationProgressEventArgs> ProgressChanged;
		event EventHandler<StatusChangedEventArgs> StatusChanged;
		event EventHandler<OperationChangedEventArgs> FileUnzipping;
		event EventHandler<OperationChangedEventArgs> FileCopying;
		AlraNor.Updater.Core.Operation Operation { get; }
	}
}

namespace Monitoring {
	internal interface IUpdateService {
		bool IsApplied ();
		void Apply ();
		bool IsTourneyFeatureEnabled ();
		void EnableTourneyFeature ();
	}
}

namespace AlraNor.Licensing {
	public enum LicenseSubType {
		None = 0,
		Trial = 1,
		ShortTerm = 2,
		LongTerm = 3,
	}

	[GeneratedCode ("wsdl", "4.6.1055.0")]
	public delegate void GetExpiryDateCompletedEventHandler (object sender, GetExpiryDateCompletedEventArgs e);

	[GeneratedCode ("wsdl", "4.6.1055.0")]
	public delegate void DispatchCompletedEventHandler (object sender, DispatchCompletedEventArgs e);

	[GeneratedCode ("wsdl", "4.6.1055.0")]
	public delegate void RegisterTrialCompletedEventHandler (object sender, RegisterTrialCompletedEventArgs e);

	internal enum LicenseType : short {
		Trial = 1,
		Normal = 2,
	}
}

namespace AlraNor.Entities {
	public enum DatabaseType {
		DH = 0,
		HM2 = 1,
		HM3 = 2,
		PT4 = 3,
		H2N = 4,
		PT3 = 5,
	}
	public enum OutputFormat {
		IPoker = 0,
		PokerStars = 1,
		AsianPokerClubs = 2,
		None = 16,
		XML = IPoker,
		HandHistory = PokerStars,
	}
	public enum TournamentsTags {
		STT = 0,
		MTT = 1,
	}
}

namespace AlraNor.Importers {
	[ServiceContract]
	public interface IDHImporterService {
		[OperationContract]
		void CloseHUD (int windowHandle);

		[OperationContract]
		void ImportHandHistory (AlraNor.Entities.HandHistoryDto handHistory);

		[OperationContract]
		void ShowHUD (AlraNor.Entities.EnumPokerSites site, int windowHandle, string text);
	}
}

namespace HandHistories.Objects.GameDescription {
	public enum LimitGrouping {
		Micro = 0,
		Small = 1,
		Mid = 2,
		High = 3,
		NoseBleeds = 4,
		All = 5,
	}
	public enum PokerFormat : byte {
		CashGame = 0,
		Tournament = 1,
		Unknown = 7,
	}
	public enum TournamentSpeed {
		Regular = 1,
		Turbo = 2,
		SuperTurbo = 3,
		HyperTurbo = 4,
	}
}
namespace HandHistories.Objects.Cards {
	public enum Street : byte {
		Init = 0,
		Preflop = 1,
		Flop = 2,
		Turn = 3,
		River = 4,
		Showdown = 5,
		Summary = 6,
		Null = 255,
	}
}
namespace HandHistories.Converters.Ipoker {
	public enum CardsType {
		Pocket = 0,
		Flop = 1,
		Turn = 2,
		River = 3,
	}
}
namespace AlraNor.Updater.Core {
	public enum OperationStatus {
		None = 0,
		Getting = 1,
		Downloading = 2,
		Computing = 3,
		Deleting = 4,
		Unzipping = 5,
		Copying = 6,
	}
	public enum UpdaterError {
		InvalidAppInfoPath = 0,
		AppInfoLoadingFailed = 1,
		InvalidXmlFormat = 2,
		DeserializingFailed = 3,
		DownloadingFailed = 4,
		ComputingHashingFailed = 5,
		InvalidHash = 6,
		UnzippingFailed = 7,
		VerifyingFailed = 8,
		CopyingFailed = 9,
		Unexpected = 10,
	}
}
