using System;
using System.IO;
using App.SettingsStore;
using AutoImportSetup;
using CaptureHandling;
using Capturing;
using ClientVersionChecks;
using Commands;
using CommandSets;
using ConfigXmlPatches;
using DatabaseInstallers;
using DeviceDiscovery;
using Feeds;
using HandExport;
using HandHistoryImport;
using Installation;
using LicenseGate;
using LicenseValidation;
using Licensing2;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using Monitoring;
using NormalLicensing;
using Observing;
using Overlays;
using OverlayTypes;
using PacketCaptureHandlers;
using PbPacketParsing;
using PPPokerBase;
using PPPokerImport;
using Prism.Events;
using ProcessConnections;
using ProcessControl;
using ProcessExclusionChecks;
using ProcessHooks;
using Running;
using SearchModels;
using Sessions;
using SettingsStorage;
using SnapshotStorage;
using TableTitles;
using TrackerSetup;
using TrialLicensing;
using Unity;
using UpdateServices;
using WindowLocators;
using Workers;
using RecordFinding;
using Xunit;
using AlraNor.BLLs.CaptureProcess;
using AlraNor.Entities;
using AlraNor.Licensing;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AlraNor.Tests
{
    /// <summary>
    /// Joins the program's non-WPF parts as AppBootstrapper.ConfigureContainer does (its views
    /// cannot load under Mono) and sets the service locator over them. The working directory and
    /// the special folders point at a temporary folder.
    /// </summary>
    public sealed class AppFixture : IDisposable
    {
        /// <summary>
        /// Everything set here is process-wide, so tests must not run in parallel, as the assembly
        /// attribute ensures.
        /// </summary>
        public AppFixture()
        {
            // A fresh Guid per fixture keeps runs from sharing or reusing a folder.
            Root = Path.Combine(Path.GetTempPath(), "alranor-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
            Environment.CurrentDirectory = Root;
            // On Unix, ApplicationData follows XDG_CONFIG_HOME and LocalApplicationData follows
            // XDG_DATA_HOME, so those folders resolve under Root too.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));

            IUnityContainer c = Container = new UnityContainer();
            // These four give one shared instance per container; every other registration gives a
            // new instance on each resolve.
            c.RegisterType<IEventAggregator, EventAggregator>(new ContainerControlledLifetimeManager());
            c.RegisterType<ISettingsStore, XmlSettingsStore>(new ContainerControlledLifetimeManager());
            c.RegisterType<ILicenseManager, LicenseManager>(new ContainerControlledLifetimeManager());
            c.RegisterType<IObservableFeed, ObservableFeed>(new ContainerControlledLifetimeManager());
            c.RegisterType<CaptureService, XmlSnapshotStore>();
            c.RegisterType<WindowLocatorBase, PokerWindowLocator>();
            c.RegisterType<ISession, PacketCaptureService>();
            c.RegisterType<ICaptureHandler, HandCaptureService>();
            c.RegisterType<HandConverterBase, PPPokerHandConverter>();
            c.RegisterType<IRecordFinder<PackageEnvelope>, PbPacketParser>();
            c.RegisterType<IProcessLauncher, ProcessResolver>();
            c.RegisterType<IUpdateService, UpdateService>();
            c.RegisterType<IConfigPatch, LauncherConfigPatch>();
            c.RegisterType<IEmulatorMonitor, EmulatorMonitor>();
            c.RegisterType<ICommandSet, AppCommandSet>();
            // DH uses the same importer for all three formats, with one named registration per
            // format.
            foreach (OutputFormat format in new[] { OutputFormat.IPoker, OutputFormat.AsianPokerClubs, OutputFormat.PokerStars })
            {
                c.RegisterType<IHandHistoryImporter, DHImport.HandHistoryImporter>(Name(DatabaseType.DH, format));
            }

            c.RegisterType<IHandHistoryImporter, HandCapture.HandHistoryImporter>(Name(DatabaseType.HM2, OutputFormat.IPoker));
            c.RegisterType<IHandHistoryImporter, OverlayBase>(Name(DatabaseType.HM2, OutputFormat.PokerStars));
            c.RegisterType<IHandHistoryImporter, TableTitleProvider>(Name(DatabaseType.PT4, OutputFormat.IPoker));
            c.RegisterType<IHandHistoryImporter, HandExporter>(Name(DatabaseType.HM3, OutputFormat.PokerStars));
            c.RegisterType<IHandHistoryImporter, TableOverlay>(Name(DatabaseType.PT4, OutputFormat.PokerStars));
            c.RegisterType<IHandHistoryImporter, HandCapture.HandHistoryImporter>(Name(DatabaseType.H2N, OutputFormat.IPoker));
            c.RegisterType<IHandHistoryImporter, SimpleWorker>(Name(DatabaseType.H2N, OutputFormat.PokerStars));
            // Installers and validators are named by the enum's ToString, e.g. DatabaseType.HM2
            // gives "HM2".
            c.RegisterType<IDatabaseInstaller, AutoImportInstaller>(DatabaseType.HM2.ToString());
            c.RegisterType<IDatabaseInstaller, TrackerInstaller>(DatabaseType.PT4.ToString());
            c.RegisterType<IDatabaseInstaller, ClientVersionRule>(DatabaseType.DH.ToString());
            c.RegisterType<IDatabaseInstaller, DatabaseInstaller>(DatabaseType.HM3.ToString());
            c.RegisterType<IDatabaseInstaller, ProcessExclusionRule>(DatabaseType.H2N.ToString());
            c.RegisterType<ILicenseValidator, TrialLicenseValidator>(LicenseType.Trial.ToString());
            c.RegisterType<ILicenseValidator, NormalLicenseValidator>(LicenseType.Normal.ToString());
            // ServiceLocator.Current calls this provider each time; every locator wraps the same
            // container c, so shared registrations stay shared.
            ServiceLocator.SetLocatorProvider(() => new UnityServiceLocator(c));
        }

        public string Root { get; }

        public IUnityContainer Container { get; }

        public void Dispose()
        {
            // Leave Root first so the working directory does not point into the folder being
            // deleted.
            Environment.CurrentDirectory = Path.GetTempPath();
            Directory.Delete(Root, true);
        }

        /// <summary>
        /// A lookup must build its key with this same formatter call; registering a name again
        /// replaces the earlier registration.
        /// </summary>
        private static string Name(DatabaseType database, OutputFormat format) => Exporting.ExportNameFormatter.FormatFileName(database, format);
    }

    /// <summary>
    /// Test classes marked [Collection("app")] share one AppFixture, created before their first
    /// test and disposed after their last.
    /// </summary>
    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}
