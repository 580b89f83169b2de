/*
 * Drives the WPF application's lifetime from start to exit. OnStartup records the assembly version
 * and logs environment details. It then checks three files by hash and size and stops early if any
 * fails. Otherwise it registers resources and saves the version into the XML settings. When
 * automatic updating is enabled there, it starts an update check without waiting for it, then
 * cleans old logs and runs the bootstrapper. The update check leaves its result in two static
 * fields read through the accessor methods. Both unhandled-exception handlers show an error box
 * and request shutdown. The exit handler stops the observable feed when one was registered.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using AlraNor.Common;
using AlraNor.Common.Log;
using AlraNor.Common.Resources;
using AlraNor.Common.Security;
using AlraNor.Settings;
using AlraNor.Updater.Core;
using AlraNor.ViewModels;
using App.SettingsStore;
using LogCleanup;
using Observing;
using Startup;
using UpdateContext;
using UpdaterService;

namespace AlraNor
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : ISingleInstanceApp
    {
        #region Properties

        /// <summary>
        /// Gets the assembly version. 
        /// </summary>
        public static Version Version { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        /// <summary>
        /// Gets a value that indicates whether an update is available. 
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetUpdateAvailable()
        {
            // False by default until SetUpdateAvailable is called, which CheckForUpdates does once
            // the version lookup returns.
            return updateAvailable;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUpdateAvailable(bool value)
        {
            updateAvailable = value;
        }

        /// <summary>
        /// Gets an object that represents the information of the pending update. 
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static ApplicationInfo GetPendingUpdateInfo()
        {
            // Null until CheckForUpdates finds a newer version; the value is stored before the
            // update view is asked to show, so the view can read it.
            return pendingUpdateInfo;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPendingUpdateInfo(ApplicationInfo value)
        {
            pendingUpdateInfo = value;
        }
        #endregion

        #region  ISingleInstanceApp Members

        /// <summary>
        /// Called when another launch signals this running instance. The arguments are ignored and
        /// the existing window is brought forward. Returns false when no main window exists yet.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            if (this.MainWindow == null)
                return false;

            // A minimized window is restored rather than activated; the branches are exclusive, so
            // a restored window is not also activated.
            if (MainWindow.WindowState == WindowState.Minimized)
            {
                MainWindow.WindowState = WindowState.Normal;
            }
            else
            {
                this.MainWindow.Activate();
            }

            return true;
        }

        #endregion

        #region Private Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnStartup(StartupEventArgs e)
        {
            // First of all, register a global unhandled exception handler.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;

            // Read first because the log lines below and UpdateSettings both use it.
            Version = Assembly.GetExecutingAssembly().GetName().Version;

            LogProvider.Log.Info(string.Format(Program.CodeBlock1(), Version));
            LogProvider.Log.Info(string.Format(Program.CodeBlock4(), Environment.OSVersion));
            LogProvider.Log.Info(string.Format(Program.CodeBlock5(), Thread.CurrentThread.CurrentCulture));
            LogProvider.Log.Info(string.Format(Program.CodeBlock6(), Thread.CurrentThread.CurrentUICulture));

            // Shutdown only requests an exit and returns, so the remaining startup steps are
            // skipped after a failed check.
            if (!ArePacketFilesIntact())
            {
                return;
            }

            ResourceRegistrator.Initialization();

            // UpdateSettings writes the current version back to the settings file on every start;
            // its return value only decides whether the update check runs.
            if (UpdateSettings())
            {
                // Not awaited: CheckForUpdates is async void, so startup goes on to clean logs and
                // run the bootstrapper while the lookup is still in progress.
                CheckForUpdates();
            }

            LogCleaner.CleanOldLogs();

            // This preference can only be changed before it is first used, so it is set before
            // base.OnStartup and the bootstrapper create any window.
            FrameworkCompatibilityPreferences.KeepTextBoxDisplaySynchronizedWithTextProperty = false;

            base.OnStartup(e);

            // Run the bootstrapper.
            var bootstrapper = new AppBootstrapper();
            bootstrapper.Run();
        }

        /// <summary>
        /// Checks the three files in paths. Entry i of hashes and length belongs to entry i of
        /// paths, so the three arrays must keep the same size and order. The first file whose hash
        /// or byte size differs logs an error, requests shutdown and returns false, and the
        /// remaining files are not checked.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ArePacketFilesIntact()
        {
            var paths = new[] { Program.CodeBlock8(), Program.CodeBlock9(), Program.CodeBlockA() };
            var hashes = new[] { Program.CodeBlockB(), Program.CodeBlockC(), Program.CodeBlockD() };
            var length = new[] { 1032192, 59624, 62696 };
            for (var i = 0; i < paths.Length; i++)
            {
                // FullName resolves a relative path against the process's current directory.
                var fileInfo = new FileInfo(paths[i]);
                // Both checks must pass; a file with the expected hash but a different size is
                // still rejected.
                if (!SecurityUtils.ValidateFileHash(fileInfo.FullName, hashes[i]) ||
                    fileInfo.Length != length[i])
                {
                    LogProvider.Log.Error(Program.CodeBlockE());
                    Current.Shutdown();
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Loads the XML settings, stamps them with the running version and saves them back, then
        /// reports the automatic-updating preference.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool UpdateSettings()
        {
            var settingsService = new XmlSettingsStore();
            var settings = settingsService.GetSettings();
            settings.Version = Version.ToString();
            settingsService.SaveSettings(settings);
            return settings.AutomaticUpdatingEnabled;
        }

        /// <summary>
        /// Exceptions from initialization or the version query are caught and logged here, because
        /// an async void method has no caller to observe them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void CheckForUpdates()
        {
            try
            {
                using (var updater = new ApplicationUpdater(new UpdateRequest()))
                {
                    await updater.InitializeAsync(null, null);

                    bool updateIsAvailable;
                    // The out flag, not applicationInfo, decides whether an update is reported.
                    var applicationInfo = updater.GetNewerVersion(ProgramInfo.AssemblyGuid, Assembly.GetExecutingAssembly().Location, out updateIsAvailable);

                    SetUpdateAvailable(updateIsAvailable);

                    if (GetUpdateAvailable())
                    {
                        // If the main window or its view model is not available yet, the view call
                        // is skipped, but both static fields still hold the result.
                        SetPendingUpdateInfo(applicationInfo);
                        (Current.MainWindow?.DataContext as MainWindowViewModel)?.ShowUpdateView();
                    }
                }
            }
            catch (Exception ex)
            {
                LogProvider.Log.Error(this, Program.CodeBlock13(), ex);
            }
        }

        /// <summary>
        /// ExceptionObject may be something other than an Exception; in that case ShowException
        /// receives null. Shutdown is requested after the error box closes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var exception = e.ExceptionObject as Exception;

            ShowException(exception);

            Application.Current.Shutdown();
        }

        /// <summary>
        /// Setting Handled stops WPF from rethrowing the exception, so the error box and a
        /// requested shutdown take the place of a crash.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            LogProvider.Log.Error(Program.CodeBlockF(), e.Exception);
            ShowException(e.Exception);
            e.Handled = true;
            Application.Current.Shutdown();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowException(Exception ex)
        {
            // A null exception is replaced by a fixed text so the error box always has a message.
            var exString = ex != null ? ex.ToString() : Program.CodeBlock10();

            Views.ErrorBox.Show(CommonResourceManager.Instance.GetResourceString(Program.CodeBlock11()), exString, System.Windows.Forms.MessageBoxButtons.OK);
        }

        /// <summary>
        /// Also runs after the shutdown requested by a failed file check, which is why the service
        /// locator is tested before any lookup.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void App_OnExit(object sender, ExitEventArgs e)
        {
            // After a failed start-up check the bootstrapper never ran and nothing is registered.
            var processMonitor = CommonServiceLocator.ServiceLocator.IsLocationProviderSet ? Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<IObservableFeed>() : null;
            // The feed's workers run while the main window is up; stopping them pauses the feed.
            processMonitor?.Stop();
            // Reset is called only when stopping left the feed paused.
            if (processMonitor != null && processMonitor.IsPaused())
                processMonitor.Reset();

            LogProvider.Log.Info(Program.CodeBlock12());
        }
        #endregion

        #region Private Fields
        private static bool updateAvailable;
        private static ApplicationInfo pendingUpdateInfo;
        #endregion
    }
}
