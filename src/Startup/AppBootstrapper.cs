/*
 * Sets up the application under Prism's Unity bootstrapper. ConfigureContainer maps each service
 * interface to its implementation, plain or under a name, and ConfigureServiceLocator then wires
 * the observable feed. InitializeShell refreshes licenses and prepares capture folders, shows the
 * main window, and prompts for registration depending on the license state. It then continues into
 * database selection, client patching and capture. Prism runs these overrides in a fixed order
 * (container, then service locator, then shell creation and initialization), so each step can
 * resolve what the earlier ones registered.
 */
using System;
using System.Windows;
using App.SettingsStore;
using AutoImportSetup;
using Backup;
using Betting;
using Capture;
using CaptureHandling;
using ClientVersionChecks;
using Commands;
using CommandSets;
using ConfigPatching;
using ConfigXmlPatches;
using DatabaseInstallers;
using DatabaseSetup;
using Devices;
using DeviceDiscovery;
using DiagnosticsBackup;
using Exporting;
using Feeds;
using FileLogging;
using FilePatching;
using HandExport;
using HandHistoryImport;
using LicenseGate;
using LicenseValidation;
using Licensing2;
using Localization;
using Logging;
using Launching;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using NormalLicensing;
using Observing;
using Overlays;
using OverlayTypes;
using PacketCapture;
using PacketCaptureHandlers;
using PacketParsers;
using PacketReading;
using PbPacketParsing;
using PokerClientSetup;
using PPPokerBase;
using AlraNor;
using AlraNor.Common.Log;
using AlraNor.Common.Wpf.Actions;
using AlraNor.Common.Wpf.Interactivity;
using AlraNor.Entities;
using AlraNor.Licensing;
using AlraNor.ViewModels;
using AlraNor.Views;
using PPPokerImport;
using Prism.Modularity;
using Prism.Unity;
using ProcessConnections;
using ProcessControl;
using ProcessExclusionChecks;
using RecordFinding;
using RegistrationNotifications;
using SearchModels;
using ServiceImplementations;
using Services;
using Sessions;
using Settings;
using SnapshotStorage;
using TableTitles;
using TrackerSetup;
using TrialLicensing;
using Updates;
using UpdateServices;
using WindowLocation;
using WindowLocators;
using Workers;

namespace Startup
{
    internal class AppBootstrapper : UnityBootstrapper
    {
        /// <summary>
        /// Created in InitializeShell and used as the main window's DataContext; other members do
        /// not touch it.
        /// </summary>
        private MainWindowViewModel mainWindowViewModel;

        /// <summary>
        /// Result of the refresh at startup; false forces the registration prompt further down.
        /// </summary>
        private bool isLicenseRefreshed;

        protected override DependencyObject CreateShell()
        {
            // Resolved through the locator, so MainWindow's constructor dependencies come from the
            // container set up in ConfigureContainer.
            return ServiceLocator.Current.GetInstance<MainWindow>();
        }

        protected override void ConfigureModuleCatalog()
        {
            base.ConfigureModuleCatalog();
            ModuleCatalog.AddModule((ModuleInfo)null);
        }

        protected override void ConfigureContainer()
        {
            base.ConfigureContainer();

            // These five use ContainerControlledLifetimeManager, so each resolve gets one shared
            // instance per container. Registrations without a lifetime manager create a new object
            // on every resolve.
            Container.RegisterType<ISettingsStore, XmlSettingsStore>(new ContainerControlledLifetimeManager());
            Container.RegisterType<ILicenseManager, LicenseManager>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IWindowController, WindowController>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IObservableFeed, ObservableFeed>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IAppService, AppService>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IBackupTask, AppDataBackup>();
            Container.RegisterType<CaptureService, XmlSnapshotStore>();
            Container.RegisterType<ILogWriter, FileLogWriter>();
            Container.RegisterType<WindowLocatorBase, PokerWindowLocator>();
            Container.RegisterType<ISession, PacketCaptureService>();
            Container.RegisterType<ICaptureHandler, HandCaptureService>();
            Container.RegisterType<HandConverterBase, PPPokerHandConverter>();
            Container.RegisterType<IPacketReader<PackageEnvelope>, PackageReader>();
            Container.RegisterType<IRecordFinder<PackageEnvelope>, PbPacketParser>();
            Container.RegisterType<IProcessLauncher, ProcessResolver>();
            Container.RegisterType<IUpdateService, UpdateService>();
            Container.RegisterType<IConfigPatch, LauncherConfigPatch>();
            Container.RegisterType<IBetRules, SystemPatcher>();
            Container.RegisterType<InstanceLauncher, ClientLauncher>();
            Container.RegisterType<IEmulatorMonitor, EmulatorMonitor>();

            // Importers are registered under names built from a database type and an output
            // format, so callers resolve the one they want by that name. All fifteen database and
            // format pairs appear exactly once.
            Container.RegisterType<IHandHistoryImporter, DHImport.HandHistoryImporter>(ExportNameFormatter.FormatFileName(DatabaseType.DH, OutputFormat.IPoker));
            Container.RegisterType<IHandHistoryImporter, DHImport.HandHistoryImporter>(ExportNameFormatter.FormatFileName(DatabaseType.DH, OutputFormat.AsianPokerClubs));
            Container.RegisterType<IHandHistoryImporter, DHImport.HandHistoryImporter>(ExportNameFormatter.FormatFileName(DatabaseType.DH, OutputFormat.PokerStars));
            Container.RegisterType<IHandHistoryImporter, HandCapture.HandHistoryImporter>(ExportNameFormatter.FormatFileName(DatabaseType.HM2, OutputFormat.IPoker));
            Container.RegisterType<IHandHistoryImporter, OverlayBase>(ExportNameFormatter.FormatFileName(DatabaseType.HM2, OutputFormat.AsianPokerClubs));
            Container.RegisterType<IHandHistoryImporter, OverlayBase>(ExportNameFormatter.FormatFileName(DatabaseType.HM2, OutputFormat.PokerStars));
            Container.RegisterType<IHandHistoryImporter, TableTitleProvider>(ExportNameFormatter.FormatFileName(DatabaseType.HM3, OutputFormat.IPoker));
            Container.RegisterType<IHandHistoryImporter, HandExporter>(ExportNameFormatter.FormatFileName(DatabaseType.HM3, OutputFormat.AsianPokerClubs));
            Container.RegisterType<IHandHistoryImporter, HandExporter>(ExportNameFormatter.FormatFileName(DatabaseType.HM3, OutputFormat.PokerStars));
            Container.RegisterType<IHandHistoryImporter, TableTitleProvider>(ExportNameFormatter.FormatFileName(DatabaseType.PT4, OutputFormat.IPoker));
            Container.RegisterType<IHandHistoryImporter, HandExporter>(ExportNameFormatter.FormatFileName(DatabaseType.PT4, OutputFormat.AsianPokerClubs));
            Container.RegisterType<IHandHistoryImporter, TableOverlay>(ExportNameFormatter.FormatFileName(DatabaseType.PT4, OutputFormat.PokerStars));
            Container.RegisterType<IHandHistoryImporter, HandCapture.HandHistoryImporter>(ExportNameFormatter.FormatFileName(DatabaseType.H2N, OutputFormat.IPoker));
            Container.RegisterType<IHandHistoryImporter, HandExporter>(ExportNameFormatter.FormatFileName(DatabaseType.H2N, OutputFormat.AsianPokerClubs));
            Container.RegisterType<IHandHistoryImporter, SimpleWorker>(ExportNameFormatter.FormatFileName(DatabaseType.H2N, OutputFormat.PokerStars));

            // Installers are keyed by the database type's ToString() text, so a lookup must use
            // that same string form.
            Container.RegisterType<IDatabaseInstaller, AutoImportInstaller>(DatabaseType.HM2.ToString());
            Container.RegisterType<IDatabaseInstaller, TrackerInstaller>(DatabaseType.PT4.ToString());
            Container.RegisterType<IDatabaseInstaller, ClientVersionRule>(DatabaseType.DH.ToString());
            Container.RegisterType<IDatabaseInstaller, DatabaseInstaller>(DatabaseType.HM3.ToString());
            Container.RegisterType<IDatabaseInstaller, ProcessExclusionRule>(DatabaseType.H2N.ToString());

            // Validator choice is keyed by the license type's name, one registration each for
            // Trial and Normal.
            Container.RegisterType<ILicenseValidator, TrialLicenseValidator>(LicenseType.Trial.ToString());
            Container.RegisterType<ILicenseValidator, NormalLicenseValidator>(LicenseType.Normal.ToString());

            // Popup views are registered under PopupViews keys, and each view model interface has
            // a matching registration below for resolving it.
            Container.RegisterType<IViewModelContainer, SettingsView>(PopupViews.Settings);
            Container.RegisterType<IViewModelContainer, RegistrationView>(PopupViews.Registration);
            Container.RegisterType<IViewModelContainer, NotificationView>(PopupViews.Notification);
            Container.RegisterType<IViewModelContainer, UpdateView>(PopupViews.Update);
            Container.RegisterType<IViewModelContainer, DBSelectionView>(PopupViews.DBSelection);

            Container.RegisterType<ISettingsViewModel, SettingsViewModel>();
            Container.RegisterType<IRegistrationViewModel, RegistrationViewModel>();
            Container.RegisterType<INotificationViewModel, NotificationViewModel>();
            Container.RegisterType<IUpdateViewModel, UpdateViewModel>();
            Container.RegisterType<IDBSelectionViewModel, DBSelectionViewModel>();

            Container.RegisterType<ICommandSet, AppCommandSet>();
        }

        protected override void ConfigureServiceLocator()
        {
            // The base call sets ServiceLocator.Current, which ConfigureFeeds relies on to resolve
            // the feed, so it has to run first.
            base.ConfigureServiceLocator();
            ConfigureFeeds();
        }

        protected override void InitializeShell()
        {
            ILicenseManager licenseManager = ServiceLocator.Current.GetInstance<ILicenseManager>();
            // Runs before the window is shown. The stored result later decides whether the
            // registration prompt appears.
            isLicenseRefreshed = licenseManager.RefreshLicenses();

            // Sits outside the try block, so an exception from folder preparation is not logged by
            // the catch below.
            ServiceLocator.Current.GetInstance<CaptureService>().PrepareFolders();

            try
            {
                mainWindowViewModel = new MainWindowViewModel();

                Window shell = (Window)Shell;
                shell.DataContext = mainWindowViewModel;
                // Setting Topmost before Show and clearing it afterwards brings the window to the
                // front without keeping it pinned above other windows.
                shell.Topmost = true;
                shell.Show();
                shell.Topmost = false;

                if (AlraNor.App.GetUpdateAvailable())
                {
                    mainWindowViewModel.ShowUpdateView();
                }

                // Shows the prompt when the refresh failed, on a trial, or when activation is
                // valid or missing. Example: refreshed, not trial, activated but with an invalid
                // activation makes every part false, so no prompt appears.
                if (!isLicenseRefreshed || licenseManager.IsTrial ||
                    (licenseManager.HasActivatedLicense() && licenseManager.HasValidActivation() || !licenseManager.HasActivatedLicense()))
                {
                    RegistrationNotification notification = new RegistrationNotification(false);
                    mainWindowViewModel.RegistrationNotificationRequest.Raise(notification);
                    mainWindowViewModel.RefreshLicenseText();
                }

                // Application.Shutdown only requests shutdown and does not leave this method, so
                // the assignments and calls that follow still run in this call.
                if (!licenseManager.HasActivatedLicense())
                {
                    Application.Current.Shutdown();
                }

                mainWindowViewModel.IsTrial = licenseManager.IsTrial;
                mainWindowViewModel.IsUpgradable = licenseManager.IsUpgradable;
                // Runs after the license checks and prompts above. Database selection, client
                // patching and capture start come last, in that order.
                mainWindowViewModel.CheckAndShowDBSelection();
                mainWindowViewModel.CheckAndPatchClient();
                mainWindowViewModel.StartCapture();
            }
            catch (Exception e)
            {
                // Every failure inside the block ends up here and is logged with a message from
                // the string table. Steps after the one that failed are skipped.
                LogProvider.Log.Error(this, StringTable.GetString(8988), e);
            }
        }

        private void ConfigureFeeds()
        {
            // The feed is a container singleton, so the same instance holds these entries for
            // every later resolve.
            IObservableFeed feed = ServiceLocator.Current.GetInstance<IObservableFeed>();
            feed.Add<ISession>();
            feed.Add<ICaptureHandler>();
            feed.Add<IEmulatorMonitor>();
            // Comes after the three Add calls and links the capture handler to the session entry
            // that was just added.
            feed.Fetch<ISession>().Attach<ICaptureHandler>();
        }
    }
}
