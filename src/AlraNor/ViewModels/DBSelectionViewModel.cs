/*
 * Lets the user choose a database type in a popup, runs the matching installer, stores the choice
 * in the settings, then offers follow-up prompts for some types before closing. Configure must run
 * first: it creates the notification request, loads the settings and builds SelectCommand, which
 * calls Select. Select resolves an installer keyed by the enum name and asks for confirmation
 * through NotificationRequest when a requirement check fails. An installer error is only logged,
 * and the choice is still saved. For PT4 and HM2, Yes/No dialogs are then raised whose Yes actions
 * apply the pending update or patch.
 */
namespace AlraNor.ViewModels
{
    #region Using Directives

    using Common.Wpf.Mvvm;
    using Entities;
    using Microsoft.Practices.ServiceLocation;
    using Prism.Interactivity.InteractionRequest;
    using AlraNor.Common;
    using AlraNor.Common.Log;
    using AlraNor.Common.Resources;
    using System;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using ReactiveUI;
    using Settings;

    #endregion

    public class DBSelectionViewModel : PopupWindowViewModel, IDBSelectionViewModel
    {
        #region Fields

        /// <summary>
        /// Resolved once at construction; Configure loads the settings through it and Select writes
        /// the changed settings back through it.
        /// </summary>
        private readonly ISettingsStore settingsStore;
        /// <summary>
        /// Null until Configure runs; Select changes Database and OutputFormat on this instance and
        /// passes it to SaveSettings.
        /// </summary>
        private SettingsModel settings;
        private InteractionRequest<INotification> notificationRequest;
        private ReactiveUI.ReactiveCommand<DatabaseType, System.Reactive.Unit> selectCommand;

        #endregion

        #region Constructors

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DBSelectionViewModel()
        {
            // The store is resolved here rather than in Configure, so ISettingsStore must already
            // be registered when the view model is created.
            this.settingsStore = ServiceLocator.Current.GetInstance<ISettingsStore>();
        }

        #endregion

        #region Public Methods and Operators

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Configure(object viewModelInfo)
        {
            this.NotificationRequest = new InteractionRequest<INotification>();
            this.settings = this.settingsStore.GetSettings();

            // The command's parameter is the DatabaseType that Select acts on.
            this.SelectCommand = ReactiveCommand.Create<DatabaseType>(this.Select);

            // Called only after the request, the settings and the command all exist, so anything
            // reacting to initialization sees a usable command.
            this.OnInitialized();
        }

        #endregion

        #region Properties

        public InteractionRequest<INotification> NotificationRequest
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => this.notificationRequest;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set => this.notificationRequest = value;
        }

        public ReactiveUI.ReactiveCommand<DatabaseType, System.Reactive.Unit> SelectCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => this.selectCommand;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set => this.selectCommand = value;
        }

        #endregion

        #region Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Select(DatabaseType database)
        {
            // The named registration key is the enum name, e.g. DatabaseType.HM2 gives "HM2". This
            // call sits outside the try block, so if resolution throws, Select stops before the
            // settings change.
            var dbManager = ServiceLocator.Current.GetInstance<IDatabaseInstaller>(database.ToString());

            try
            {
                // Captured by the cancel callback and read right after Raise, so it reflects the
                // user's choice only if that callback has run by then.
                var cancelled = false;

                var updateMessage = new MessageDialog
                                        {
                                            Title =
                                                CommonResourceManager
                                                   .Instance
                                                   .GetResourceString(
                                                        ResourceIdentifiers.ResetDatabaseCaption)
                                        };

                updateMessage.SetButtons(MessageBoxButtons.OKCancel);
                // When the user accepts, the OK action installs, and whatever Install returns is
                // discarded, unlike the direct install path below.
                updateMessage.SetOkAction(() => dbManager.Install());
                updateMessage.SetCancelAction(() => cancelled = true);

                // The dialog goes to CheckRequirement before it is shown. A false result shows it
                // for confirmation, and a true result installs at once.
                if (!dbManager.CheckRequirement(updateMessage))
                {
                    this.NotificationRequest.Raise(new DialogNotification(updateMessage));

                    // Cancelling is the only early exit. Without it, any outcome here, including a
                    // logged exception, goes on to save the selection.
                    if (cancelled)
                    {
                        return;
                    }
                }
                else
                {
                    var message = dbManager.Install();

                    // A null message means Install has nothing to report, so no dialog is raised.
                    if (message != null)
                    {
                        var notification = new DialogNotification(message);
                        this.NotificationRequest.Raise(notification);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the chosen database is still saved and
                // its follow-up prompts still run.
                LogProvider.Log.Error(this, $"Failed to init dbManager for database '{database}'.", ex);
            }

            this.settings.Database = database;

            // PT3 keeps whatever output format is already stored. PT4 switches to HandHistory, and
            // any other type, e.g. HM2, switches to XML.
            if (database != DatabaseType.PT3)
            {
                this.settings.OutputFormat = (database == DatabaseType.PT4
                                                  ? OutputFormat.HandHistory
                                                  : OutputFormat.XML);
            }

            // The settings are saved before the follow-up prompts, so the choice persists whatever
            // the user answers in them.
            this.settingsStore.SaveSettings(this.settings);

            if (database == DatabaseType.PT4)
            {
                this.InitPT4Database();
            }
            else if (database == DatabaseType.HM2)
            {
                this.InitHM2Database();
            }

            LogProvider.Log.Info(this, $"'{database}' selected as database.");

            // The popup closes only after every follow-up notification has been raised.
            this.OnClosed();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitPT4Database()
        {
            var updateService = ServiceLocator.Current.GetInstance<IUpdateService>();

            // The update and the tourney feature are checked separately. Both dialogs can appear
            // one after another, and declining the first does not skip the second.
            if (!updateService.IsApplied())
            {
                var updateMessage = new MessageDialog
                                        {
                                            Title =
                                                CommonResourceManager
                                                   .Instance
                                                   .GetResourceString(
                                                        ResourceIdentifiers.UpgradeHM3DBTitle),
                                            Notification =
                                                CommonResourceManager
                                                   .Instance
                                                   .GetResourceString(
                                                        ResourceIdentifiers.UpgradeHM3DBNotification)
                                        };

                updateMessage.SetButtons(MessageBoxButtons.YesNo);
                // Only Yes has an action. Answering No leaves the update unapplied, so the prompt
                // returns the next time PT4 is selected.
                updateMessage.SetYesAction(() => updateService.Apply());

                var notification = new DialogNotification(updateMessage);
                this.NotificationRequest.Raise(notification);
            }

            if (!updateService.IsTourneyFeatureEnabled())
            {
                var enableTourneyMessage = new MessageDialog
                                               {
                                                   Title =
                                                       CommonResourceManager
                                                          .Instance
                                                          .GetResourceString(
                                                               ResourceIdentifiers
                                                                  .UpgradeHM3DBTitle),
                                                   Notification =
                                                       CommonResourceManager
                                                          .Instance
                                                          .GetResourceString(
                                                               ResourceIdentifiers
                                                                  .EnableTourneyNotification)
                                               };

                enableTourneyMessage.SetButtons(MessageBoxButtons.YesNo);
                enableTourneyMessage.SetYesAction(() => updateService.EnableTourneyFeature());

                var notification = new DialogNotification(enableTourneyMessage);
                this.NotificationRequest.Raise(notification);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitHM2Database()
        {
            var configPatch = ServiceLocator.Current.GetInstance<IConfigPatch>();
            // An already applied patch needs no prompt, so selecting HM2 again asks nothing.
            if (configPatch.IsApplied())
            {
                return;
            }

            var handHistoryMessage = new MessageDialog
                                        {
                                            Title =
                                                CommonResourceManager
                                                   .Instance
                                                   .GetResourceString(
                                                        ResourceIdentifiers.CheckTrueStarHistorysTitle),
                                            Notification =
                                                CommonResourceManager
                                                   .Instance
                                                   .GetResourceString(
                                                        ResourceIdentifiers.CheckTrueStarHistorysNotification)
                                        };

            handHistoryMessage.SetButtons(MessageBoxButtons.YesNo);
            // Declining leaves the patch unapplied, and the question is asked again on the next
            // HM2 selection.
            handHistoryMessage.SetYesAction(() => configPatch.Apply());

            var notification = new DialogNotification(handHistoryMessage);
            this.NotificationRequest.Raise(notification);
        }

        #endregion
    }
}
