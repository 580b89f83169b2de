/*
 * Drives the update popup. Configure receives the ApplicationInfo, builds the release-note list
 * and the Cancel and Update commands, then signals initialization. Pressing Update runs the
 * updater asynchronously, and IsBusy disables both commands for the duration. Updater events feed
 * StatusMessage and CurrentProgress, which the view binds to. When a newer version is installed,
 * the app starts the updated executable and shuts itself down; otherwise, or on failure, a
 * localized message is shown instead.
 */
using App.OperationEvents;
using App.ProgressEvents;
using App.StatusEvents;
using App.UpdaterErrors;
using AlraNor.Common.Log;
using AlraNor.Common.Resources;
using AlraNor.Common.Wpf.Mvvm;
using AlraNor.Common.Wpf.Windows;
using AlraNor.Updater.Core;
using ReactiveUI;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Web;
using System.Windows;
using UpdateContext;
using UpdaterService;

namespace AlraNor.ViewModels
{
    public class UpdateViewModel : PopupWindowViewModel, IUpdateViewModel
    {
        /// <summary>
        /// Set only by Configure, and null if the argument given there was not an ApplicationInfo.
        /// </summary>
        private ApplicationInfo application;
        private bool _IsBusy;
        private ObservableCollection<UpdateReleaseNoteViewModel> _Notes;
        private int _CurrentProgress;
        private string _StatusMessage;

        public UpdateViewModel()
        {
        }

        public string Version
        {
            get { return application.Version.Version; }
        }

        public bool IsBusy
        {
            get { return _IsBusy; }
            set { this.RaiseAndSetIfChanged(ref _IsBusy, value); }
        }

        public ObservableCollection<UpdateReleaseNoteViewModel> Notes
        {
            get { return _Notes; }
            private set { this.RaiseAndSetIfChanged(ref _Notes, value); }
        }

        public int CurrentProgress
        {
            get { return _CurrentProgress; }
            private set { this.RaiseAndSetIfChanged(ref _CurrentProgress, value); }
        }

        public string StatusMessage
        {
            get { return _StatusMessage; }
            set { this.RaiseAndSetIfChanged(ref _StatusMessage, value); }
        }

        public override void Configure(object viewModelInfo)
        {
            // The as cast yields null for any other type, and InitializeNotes tolerates that.
            // Components are built before OnInitialized so Notes and both commands already exist
            // when it runs.
            application = viewModelInfo as ApplicationInfo;
            InitializeComponents();
            OnInitialized();
        }

        private void InitializeComponents()
        {
            InitializeNotes();
            CreateCommands();
        }

        private void CreateCommands()
        {
            // True while not busy. Both commands share this, so neither can fire during an update:
            // with IsBusy true, Cancel is disabled as well as Update.
            var okEnabled = this.WhenAny(x => x.IsBusy, x => !x.Value);
            CancelCommand = ReactiveCommand.Create(ExecuteCloseView, okEnabled);
            UpdateCommand = ReactiveCommand.Create(ExecuteUpdate, okEnabled);
        }

        private void InitializeNotes()
        {
            // A fresh collection is assigned even when there is no application, so the view gets
            // an empty list rather than null.
            Notes = new ObservableCollection<UpdateReleaseNoteViewModel>();
            if (application == null || application.VersionsSinceLastUpdate == null)
                return;

            foreach (var version in application.VersionsSinceLastUpdate)
            {
                if (version == null)
                    continue;
                // Release notes arrive HTML-encoded; HtmlDecode turns, for example, &lt;b&gt; into
                // <b> before display.
                var item = new UpdateReleaseNoteViewModel()
                {
                    Notes = HttpUtility.HtmlDecode(version.ReleaseNotes),
                    Version = version.Version
                };
                Notes.Add(item);
            }
        }

        private void ExecuteUpdate()
        {
            LogProvider.Log.Info("点击 执行更新 按钮");
            // Not awaited: the method is async void, so callers learn of its progress only through
            // IsBusy and StatusMessage.
            BeginUpdateApplicationAsync();
        }

        private async void BeginUpdateApplicationAsync()
        {
            IsBusy = true;
            var updateRequest = new UpdateRequest();
            try
            {
                // Handlers are attached before any updater call so every status, progress and file
                // event it raises reaches the UI; unzipping and copying share one handler.
                using (var updater = new ApplicationUpdater(updateRequest))
                {
                    updater.StatusChanged += Updater_StatusChanged;
                    updater.ProgressChanged += Updater_ProgressChanged;
                    updater.FileUnzipping += Updater_FileOperationChanged;
                    updater.FileCopying += Updater_FileOperationChanged;

                    await updater.InitializeAsync(null, null);

                    // The running assembly's location and GUID identify which installed
                    // application to compare against and replace.
                    var executingCodeFile = Assembly.GetExecutingAssembly().Location;
                    var applicationGuid = ProgramInfo.AssemblyGuid;
                    if (updater.TryGetNewerVersion(applicationGuid, executingCodeFile))
                    {
                        // Returns the folder of the installed version, and the restart
                        // executable's name, taken from resources, is joined to it.
                        var appFolder = await updater.UpdateAsync(applicationGuid, executingCodeFile, true);
                        StatusMessage = CommonResourceManager.Instance.GetResourceString("UpdateRestartApplicationResourceKey");
                        var appName = CommonResourceManager.Instance.GetResourceString("UpdateRestartApplicationName");
                        var appPath = Path.Combine(appFolder.FullName, appName);
                        RestartApplicationAndExit(appPath);
                    }
                    else
                    {
                        StatusMessage = CommonResourceManager.Instance.GetResourceString("UnableToInstallUpdatesResourceKey");
                    }
                }
            }
            catch (UpdaterException ex)
            {
                // Updater failures map to a localized message through their error enum; only the
                // unexpected exceptions further down are logged.
                ExceptionHandling(ex);
            }
            catch (FileNotFoundException)
            {
                StatusMessage = CommonResourceManager.Instance.GetResourceString("UpdaterExecuteFileNotFoundResourceKey");
            }
            catch (Exception ex)
            {
                LogProvider.Log.Error(this, "Error updating application.", ex);
                StatusMessage = CommonResourceManager.Instance.GetResourceString("UpdateInstallUpdatesExceptionResourceKey");
            }
            // Reached after success or after any caught exception, and re-enables both commands.
            IsBusy = false;
        }

        private void RestartApplicationAndExit(string appPath)
        {
            // Single-instance cleanup runs before the new process is started.
            SingleInstance<App>.Cleanup();

            try
            {
                if (File.Exists(appPath))
                {
                    var startInfo = new ProcessStartInfo(appPath);
                    Process proc = new Process();
                    proc.StartInfo = startInfo;
                    proc.Start();
                }
            }
            finally
            {
                // This sits in finally, so the app exits even if appPath does not exist or
                // Process.Start throws; in that case no new instance is launched.
                Application.Current.Shutdown();
            }
        }

        private void ExceptionHandling(UpdaterException exception)
        {
            StatusMessage = CommonResourceManager.Instance.GetEnumResource(exception.GetError());
        }

        void Updater_FileOperationChanged(object sender, OperationChangedEventArgs e)
        {
            // The localized operation status and the updater's message fill the format string's
            // two arguments.
            StatusMessage = string.Format(CommonResourceManager.Instance.GetResourceString("UpdateExtractingXResourceKey"), CommonResourceManager.Instance.GetEnumResource(e.GetStatus()),
                                                e.GetMessage());
        }

        private void Updater_ProgressChanged(object sender, OperationProgressEventArgs e)
        {
            CurrentProgress = e.GetPercent();
        }

        private void Updater_StatusChanged(object sender, StatusChangedEventArgs e)
        {
            // Each new stage restarts the progress bar at 0 before ProgressChanged percentages
            // arrive.
            CurrentProgress = 0;
            StatusMessage = CommonResourceManager.Instance.GetEnumResource(e.GetStatus());
        }

        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> CancelCommand { get; private set; }

        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> UpdateCommand { get; private set; }

        private void ExecuteCloseView()
        {
            OnClosed();
        }
    }
}
