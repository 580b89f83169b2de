/*
 * Puts an overlay window over each poker client table window and passes each converted hand on to
 * a capture service. Import cleans the table name, builds a window title from it, tracks the
 * window and queues an XML snapshot built from the same cleaned hand. The first time a window is
 * tracked, win-event hooks are installed on its owning process so that moves reposition the
 * overlay and destruction closes it. Overlays sit in a static map keyed by the client window
 * handle, shared by all instances and by the static hook callbacks. Cancel unhooks everything and
 * closes every overlay, while ReleaseWindows closes only the given ones.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Localization;
using HandContexts;
using HandHistories.Converters;
using HandHistoryImport;
using Microsoft.Practices.ServiceLocation;
using Notifications;
using Overlay;
using WarningEvents;
using WarningMessages;
using AlraNor.Common.Linq;
using AlraNor.Common.Log;
using AlraNor.Common.Resources;
using AlraNor.Common.WinApi;
using AlraNor.Settings;
using Prism.Events;
using XmlSnapshotModels;

namespace HandCapture
{
    /// <summary>
    /// Virtual members let a subclass swap the sink, snapshot building, title, name cleaning and
    /// overlay creation without touching the hook logic.
    /// </summary>
    class HandHistoryImporter : IHandHistoryImporter
    {
        /// <summary>
        /// These are the standard object-destroy and location-change win-event codes, and the
        /// out-of-context flag, which makes the system call back on the thread that installed the
        /// hook rather than injecting into the client process.
        /// </summary>
        private const uint EventObjectDestroy = 0x8001;
        private const uint EventObjectLocationChange = 0x800B;
        private const uint WineventOutOfContext = 0;

        /// <summary>
        /// The capture service is not resolved until Queue is first called, during the first
        /// Import.
        /// </summary>
        private readonly Lazy<CaptureService> _captureService;

        /// <summary>
        /// Only SetBusy and IsBusy touch this flag; nothing else in the class reads or sets it.
        /// </summary>
        private bool _isBusy;
        /// <summary>
        /// These map a client process id to the hook handle returned for it. Each process gets one
        /// move hook and one destroy hook, and UnhookAll empties both.
        /// </summary>
        private readonly IDictionary<uint, IntPtr> _catchMoveMappingHook;
        private readonly IDictionary<uint, IntPtr> _catchCloseMappingHook;
        /// <summary>
        /// The map is static because the static hook callbacks look overlays up here by the hwnd
        /// they receive.
        /// </summary>
        protected static readonly Dictionary<IntPtr, ClientWindowOverlay> windowEntries = new Dictionary<IntPtr, ClientWindowOverlay>();
        protected readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Keeping the delegates in static fields holds a live reference while native code keeps
        /// the callback pointer; a delegate made inline could be collected and the callback would
        /// then fail.
        /// </summary>
        private static readonly WinApi.WinEventDelegate LocationChangeDelegate = OnWindowLocationChanged;
        private static readonly WinApi.WinEventDelegate CloseObjectDelegate = OnWindowDestroyed;

        public HandHistoryImporter()
        {
            _captureService = new Lazy<CaptureService>(() => ServiceLocator.Current.GetInstance<CaptureService>());
            _catchMoveMappingHook = new Dictionary<uint, IntPtr>();
            _catchCloseMappingHook = new Dictionary<uint, IntPtr>();
            eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
        }

        protected virtual INotificationSink Queue()
        {
            return _captureService.Value;
        }

        protected virtual bool IsTestMode()
        {
            return false;
        }

        public bool IsBusy()
        {
            return _isBusy;
        }

        public void SetBusy(bool value)
        {
            _isBusy = value;
        }

        public virtual void Import(HandContext handHistoryData)
        {
            try
            {
                // The cleaned name is written back into the hand itself, so BuildTableTitle and
                // CreateMessage both see it and a cash table's FileKey uses it too.
                handHistoryData.GetHandHistory().TableName = this.CleanTableName(handHistoryData.GetHandHistory().TableName);
                var title = BuildTableTitle(handHistoryData);

                // A zero handle is skipped inside TrackWindow, but the snapshot below is still
                // queued.
                TrackWindow(handHistoryData.GetWindowHandle(), title);

                var snapshot = CreateMessage(handHistoryData);

                Queue().Receive(snapshot);
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed, so a bad hand neither reaches the sink nor
                // stops later imports.
                LogProvider.Log.Error(this,
                    $"error adding window: {handHistoryData.GetHandHistory().HandId} - {handHistoryData.GetWindowHandle()}", ex);
            }
        }

        public virtual void ReleaseWindows(IntPtr[] windowHandles)
        {
            windowHandles.ForEach(UnCatchActiveWindow);
        }

        public virtual void PostText(string title, IntPtr pokerWindowIntPtr)
        {
        }

        /// <summary>
        /// The message is a resource key and is resolved to text before publishing. If the settings
        /// store returns null, the warning is still sent.
        /// </summary>
        public virtual void PostKey(string message, IntPtr pokerWindowIntPtr)
        {
            SettingsModel settings = ServiceLocator.Current.GetInstance<ISettingsStore>().GetSettings();

            if (settings != null && settings.DisableWarnings)
                return;

            eventAggregator.GetEvent<WarningEvent>()
                .Publish(new WarningMessage(CommonResourceManager.Instance.GetResourceString(message), pokerWindowIntPtr));
        }

        public virtual void Cancel()
        {
            try
            {
                // Hooks come off first, then every overlay is closed on the UI thread, then the
                // shared map is emptied. If anything throws, Clear is skipped and the error is
                // only logged.
                UnhookAll();

                OnUiThread(() =>
                {
                    foreach (var catchedWindow in windowEntries.Values)
                        catchedWindow?.Close();
                });

                windowEntries.Clear();
            }
            catch (Exception ex)
            {
                LogProvider.Log.Error(this, "Error Unhooking", ex);
            }
        }

        /// <summary>
        /// The hand goes through the converter and is serialized to an XML document that becomes
        /// the snapshot body.
        /// </summary>
        protected virtual XmlSnapshot CreateMessage(HandContext handHistoryData)
        {
            var ipokerConvertor = new IpokerConverter();
            var ipokerHand = ipokerConvertor.Convert(handHistoryData.GetHandHistory());

            var snapshot = new XmlSnapshot();

            snapshot.HandId = handHistoryData.GetHandHistory().HandId.ToString();
            snapshot.Document = ipokerHand.ToHandHistoryXmlDocument();
            // Tournament hands are keyed by tournament id and cash hands by the cleaned table
            // name, so all hands of one tournament share a key whatever table they came from.
            snapshot.FileKey = handHistoryData.GetHandHistory().GameDescription.IsTournament
                ? handHistoryData.GetHandHistory().GameDescription.Tournament.TournamentId
                : handHistoryData.GetHandHistory().TableName;

            return snapshot;
        }

        protected virtual void TrackWindow(IntPtr pokerWindowHandle, string title)
        {
            // An unknown handle takes the creation path below. A known handle only gets the new
            // title on its overlay, through SetWindowText at the end.
            if (pokerWindowHandle == IntPtr.Zero)
                return;

            ClientWindowOverlay existingWindow;

            if (!windowEntries.TryGetValue(pokerWindowHandle, out existingWindow))
            {
                try
                {
                    // A handle that no longer names a live window is logged and dropped, with no
                    // hook installed and no overlay created.
                    if (!WinApi.IsWindow(pokerWindowHandle))
                    {
                        LogProvider.Log.Info(this, $"Ignoring Title {title} because of no handle -{pokerWindowHandle} - left or actual hand");
                        return;
                    }
                    // Hooks go in before the overlay is made. If this throws, the catch below logs
                    // it and the handle is not added, so the next hand for that window tries
                    // again.
                    SetupMovingCatcher(pokerWindowHandle);

                    existingWindow = CreateWindowEntry();

                    // The overlay is attached on the UI thread because it is a UI window.
                    // Dispatcher.Invoke blocks until that finishes, so the entry is added only
                    // once it is attached.
                    OnUiThread(() =>
                    {
                        existingWindow.Attach(pokerWindowHandle, title);
                    });

                    windowEntries.Add(pokerWindowHandle, existingWindow);
                    LogProvider.Log.Info(this, $"Catched Title {title} with Handle {pokerWindowHandle}");
                }
                catch (Exception ex)
                {
                    LogProvider.Log.Error(this, $"error locating window: {pokerWindowHandle}", ex);
                }

                return;
            }
            WinApi.SetWindowText(existingWindow.GetOverlayHandle(), title);
        }

        protected virtual string BuildTableTitle(HandContext handHistoryData)
        {
            // With a limit of 1 and 2 this gives "- 1/2". It is empty when the game description or
            // its limit is null.
            var limit = handHistoryData.GetHandHistory().GameDescription != null && handHistoryData.GetHandHistory().GameDescription.Limit != null ? $"- {handHistoryData.GetHandHistory().GameDescription.Limit.SmallBlind}/{handHistoryData.GetHandHistory().GameDescription.Limit.BigBlind}" : "";

            // A null game description counts as a cash table. For example, table "Alpha" on handle
            // 1234 gives "CC: Alpha - 1234 - 1/2" followed by the fixed suffix.
            if (handHistoryData.GetHandHistory().GameDescription == null || !handHistoryData.GetHandHistory().GameDescription.IsTournament)
            {
                return $"CC: {handHistoryData.GetHandHistory().TableName} - {handHistoryData.GetWindowHandle()} {limit}(PPPokerCC (c)www.vendor.example)";
            }

            // For tournaments the "- " is stripped, so the limit reads "1/2" after the identifier
            // in parentheses.
            return
                $"CCT: {handHistoryData.GetHandHistory().GameDescription.Tournament.TournamentName} ({handHistoryData.GetHandHistory().GameDescription.Identifier}) {limit.Replace("- ", string.Empty)} (PPPokerCC (c)www.vendor.example)";
        }

        protected virtual string CleanTableName(string tablename)
        {
            // The order of replacements matters: longer tokens go before the shorter tokens they
            // contain, and "- " becomes "nl" before the later tokens are removed. For example, "
            // ClubA - B " trims to "ClubA - B", loses "Club" to give "A - B", then becomes "A
            // nlB".
            return tablename.Trim()
                .Replace("Serie10Autumn500K-", string.Empty)
                .Replace("[#B]", string.Empty)
                .Replace("[B]", string.Empty)
                .Replace("ClubVIPClub-", string.Empty)
                .Replace("PCz@PPPL65-", string.Empty)
                .Replace("PGz=Phish$-", string.Empty)
                .Replace("POKER5POKER=lI0I-", string.Empty)
                .Replace("!!!DemoŽŽŽ+", string.Empty)
                .Replace("POKER5POKER", string.Empty)
                .Replace("Club", string.Empty)
                .Replace("- ", "nl")
                .Replace("Billion", string.Empty)
                .Replace("nuts-", string.Empty)
                .Replace("HU-", string.Empty)
                .Replace("NL ", string.Empty)
                .Replace("razHAT", string.Empty)
                .Replace("Serie", string.Empty)
                .Replace("Ä…", string.Empty)
                .Replace("ÄŤ", string.Empty)
                .Replace("Äľ", string.Empty)
                .Replace("Ĺ‰", string.Empty)
                .Replace("Ăł", string.Empty)
                .Replace("Ĺ™", string.Empty)
                .Replace("Ĺ—", "s");
        }

        /// <summary>
        /// A factory hook, so a subclass can supply a different overlay.
        /// </summary>
        protected virtual ClientWindowOverlay CreateWindowEntry()
        {
            return new ClientWindowOverlay(HandleSource.GetDebugFileName());
        }

        private static void OnWindowLocationChanged(IntPtr hWinEventHook, uint eventType, IntPtr hwnd, int idObject,
            int idChild, uint dwEventThread, uint dwmsEventTime)
        {
            // Only events for the window object itself (object id 0, child id 0) are handled.
            // Events for child objects such as carets or scroll bars of the same process are
            // ignored.
            if (idObject != 0 ||
                idChild != 0)
            {
                return;
            }

            ClientWindowOverlay catchedWindowHooked;
            if (windowEntries.TryGetValue(hwnd, out catchedWindowHooked))
            {
                // Hooks are installed on the UI thread, so out-of-context callbacks also arrive
                // there and this Invoke runs straight away. Repositioning errors are logged and
                // never passed back into the hook.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        catchedWindowHooked.Reposition();
                    }
                    catch (Exception ex)
                    {
                        LogProvider.Log.Error(typeof(HandHistoryImporter), "Error catching moved window", ex);
                    }
                });
            }
        }

        private static void OnWindowDestroyed(IntPtr hWinEventHook, uint eventType, IntPtr hwnd, int idObject,
            int idChild, uint dwEventThread, uint dwmsEventTime)
        {
            if (idObject != 0 ||
                idChild != 0)
            {
                return;
            }

            ClientWindowOverlay catchedWindowHooked;

            if (windowEntries.TryGetValue(hwnd, out catchedWindowHooked))
            {
                // The overlay is closed inside the UI call, and the entry is removed whether or
                // not Close threw.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        catchedWindowHooked.Close();
                    }
                    catch (Exception ex)
                    {
                        LogProvider.Log.Error(typeof(HandHistoryImporter), "Error remove from catching list", ex);
                    }
                });

                windowEntries.Remove(hwnd);
                LogProvider.Log.Info(typeof(HandHistoryImporter), $"Window: {catchedWindowHooked.Title} Destroyed by closing handle: {hwnd}");
            }
        }

        /// <summary>
        /// Runs the action on the UI thread. Kept apart so Import, Cancel and ReleaseWindows name no
        /// WPF type and still compile where WPF is absent.
        /// </summary>
        private static void OnUiThread(Action action)
        {
            Application.Current.Dispatcher.Invoke(action);
        }

        #region win-hook
        private void SetupMovingCatcher(IntPtr hwnd)
        {
            var processId = new uint();
            // The process id is written through the ref argument; the thread id that is returned
            // is not used.
            WinApi.GetWindowThreadProcessId(hwnd, ref processId);

            // A zero process id means the handle could not be resolved, so no hook is installed;
            // the overlay is still created by the caller.
            if (processId == 0)
            {
                return;
            }


            // Hooks are per process, not per window, so one pair covers every table window owned by
            // the same client process; the maps stop a second hook on a process that is already
            // hooked.
            if (!this._catchMoveMappingHook.ContainsKey(processId))
            {
                // Hooks are installed through the dispatcher so that the UI thread, which pumps
                // messages, owns them and receives the out-of-context callbacks.
                Application.Current.Dispatcher.Invoke(() => HookLocation(processId));
            }

            if (!this._catchCloseMappingHook.ContainsKey(processId))
            {
                Application.Current.Dispatcher.Invoke(() => HookDestroy(processId));
            }


        }

        private void HookLocation(uint processId)
        {
            // Thread id 0 with this process id asks for events from every thread of that process,
            // covering only the location-change event.
            var result = WinApi.SetWinEventHook(
                EventObjectLocationChange,
                EventObjectLocationChange,
                IntPtr.Zero,
                LocationChangeDelegate,
                processId,
                0,
                WineventOutOfContext);

            // Add throws if the process is already present, which the ContainsKey checks in
            // SetupMovingCatcher prevent. A failed hook handle of zero is stored as well, and
            // UnhookAll passes it to UnhookWinEvent.
            _catchMoveMappingHook.Add(processId, result);
        }

        private void HookDestroy(uint processId)
        {
            var result = WinApi.SetWinEventHook(
                EventObjectDestroy,
                EventObjectDestroy,
                IntPtr.Zero,
                CloseObjectDelegate,
                processId,
                0,
                WineventOutOfContext);

            // Same pattern as HookLocation, covering only the destroy event and using the destroy
            // callback.
            _catchCloseMappingHook.Add(processId, result);
        }

        private void UnhookAll()
        {
            // Each stored hook is released, then both maps are cleared, so a window tracked later
            // for the same process installs fresh hooks.
            _catchMoveMappingHook.Values.ForEach(moveHook => WinApi.UnhookWinEvent(moveHook));
            _catchCloseMappingHook.Values.ForEach(closeHook => WinApi.UnhookWinEvent(closeHook));
            _catchMoveMappingHook.Clear();
            _catchCloseMappingHook.Clear();
        }

        private void UnCatchActiveWindow(IntPtr hwnd)
        {
            ClientWindowOverlay hookedWindow;
            try
            {
                // Only the overlay is closed and forgotten. The process hooks stay installed, and
                // a handle that is not in the map is ignored.
                if (windowEntries.TryGetValue(hwnd, out hookedWindow))
                {
                    OnUiThread(() =>
                    {
                        hookedWindow.Close();
                    });

                    windowEntries.Remove(hwnd);
                    LogProvider.Log.Info(this, $"removed Hook on window: {hookedWindow.Title} - {hwnd}");
                }
            }
            catch (Exception ex)
            {
                LogProvider.Log.Error(this, $"Error removing catcher from window - {hwnd}", ex);
            }
        }
        #endregion
    }
}
