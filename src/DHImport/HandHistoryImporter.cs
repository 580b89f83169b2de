/*
 * Sends hand histories, and HUD show and close requests, for one poker site to an importer service
 * over a named-pipe WCF channel. EnsureChannel builds that channel only when the field is null.
 * Each failed call sets the field back to null, so the next call starts with a new channel.
 * Failures are logged, not rethrown, apart from those raised in ShowHud before its try block. The
 * busy flag decides whether exception details are logged, and in ReleaseWindows and ShowHud
 * whether anything is logged at all.
 */
using System;
using HandContexts;
using HandHistories.Objects.Hand;
using AlraNor.Common.Extensions;
using AlraNor.Common.Log;
using AlraNor.Common.Resources;
using AlraNor.Entities;
using AlraNor.Importers;
using HandHistoryImport;

namespace DHImport
{
    internal class HandHistoryImporter : IHandHistoryImporter
    {
        private IDHImporterService importerService;
        private bool busy;

        public bool IsBusy() => this.busy;

        public void SetBusy(bool value)
        {
            this.busy = value;
        }

        public void Import(HandContext handHistoryData)
        {
            try
            {
                this.EnsureChannel();
                // The hand is sent as serialized text, and the service gets the window handle as a
                // 32-bit value. IntPtr.ToInt32 throws on a 64-bit handle outside that range, and
                // the general catch below logs that error.
                var handText = SerializationHelper.SerializeObject<HandHistory>(handHistoryData.GetHandHistory());
                HandHistoryDto dto = new HandHistoryDto
                {
                    PokerSite = EnumPokerSites.PPPoker,
                    WindowHandle = handHistoryData.GetWindowHandle().ToInt32(),
                    HandText = handText,
                    Session = GetSessionId(handHistoryData),
                };

                this.importerService.ImportHandHistory(dto);
                LogProvider.Log.Info(this, string.Format(Localization.StringTable.GetString(31194), handHistoryData.GetHandHistory().HandId, handHistoryData.GetHandHistory().TableName, handHistoryData.GetWindowHandle()));
            }
            catch (System.ServiceModel.EndpointNotFoundException)
            {
                // An unreachable endpoint is logged without the exception and the channel is
                // dropped, so the next import tries to connect again.
                LogProvider.Log.Error(this, string.Format(Localization.StringTable.GetString(31270), handHistoryData.GetHandHistory().HandId, handHistoryData.GetHandHistory().TableName, handHistoryData.GetWindowHandle()));
                this.importerService = null;
            }
            catch (Exception ex)
            {
                // The exception itself is logged only while busy; otherwise only the hand, table
                // and handle are logged.
                if (this.IsBusy())
                {
                    LogProvider.Log.Error(this, string.Format(Localization.StringTable.GetString(31400), handHistoryData.GetHandHistory().HandId, handHistoryData.GetHandHistory().TableName, handHistoryData.GetWindowHandle()), ex);
                }
                else
                {
                    LogProvider.Log.Error(this, string.Format(Localization.StringTable.GetString(31400), handHistoryData.GetHandHistory().HandId, handHistoryData.GetHandHistory().TableName, handHistoryData.GetWindowHandle()));
                }
                this.importerService = null;
            }
        }

        public void ReleaseWindows(nint[] windowHandles)
        {
            // After a failure the field is null, so each handle makes sure of a channel first.
            foreach (var handle in windowHandles)
            {
                // Each handle has its own try, so a failure on one handle is logged and the loop
                // goes on to the next.
                try
                {
                    this.EnsureChannel();
                    this.importerService.CloseHUD(((IntPtr)handle).ToInt32());
                    LogProvider.Log.Info(this, string.Format(Localization.StringTable.GetString(31482), handle));
                }
                catch (System.ServiceModel.EndpointNotFoundException)
                {
                    LogProvider.Log.Error(this, string.Format(Localization.StringTable.GetString(31544), ((IntPtr)handle).ToInt32()));
                    this.importerService = null;
                }
                catch (Exception ex)
                {
                    // Other errors are logged only while busy; when not busy the failure is silent
                    // apart from dropping the channel.
                    if (this.IsBusy())
                    {
                        LogProvider.Log.Error(this, string.Format(Localization.StringTable.GetString(31684), ((IntPtr)handle).ToInt32()), ex);
                    }
                    this.importerService = null;
                }
            }
        }

        public void ShowHud(string resourceKey, System.IntPtr windowHandle)
        {
            // A zero handle returns before the resource lookup or any channel work.
            if (windowHandle == IntPtr.Zero) return;

            string message = CommonResourceManager.Instance.GetResourceString(resourceKey);

            // This call and the resource lookup sit outside the try, so an error from either
            // reaches the caller instead of being logged.
            this.EnsureChannel(); if (this.importerService == null) return;

            try { this.importerService.ShowHUD(EnumPokerSites.PPPoker, windowHandle.ToInt32(), message); }
            catch (System.ServiceModel.EndpointNotFoundException)
            {
                LogProvider.Log.Error(this, string.Format(Localization.StringTable.GetString(31772), windowHandle.ToInt32()));
                this.importerService = null;
            }
            catch (Exception ex)
            {
                if (this.IsBusy())
                {
                    LogProvider.Log.Error(this, string.Format(Localization.StringTable.GetString(31910), windowHandle.ToInt32()), ex);
                }
                this.importerService = null;
            }
        }

        /// <summary>
        /// Both text and key posts go to ShowHud, so each sends the looked-up resource string as a
        /// HUD message.
        /// </summary>
        void IHandHistoryImporter.PostText(string resourceKey, nint windowHandle) => this.ShowHud(resourceKey, windowHandle);

        public void PostKey(string resourceKey, nint windowHandle) => this.ShowHud(resourceKey, windowHandle);
        public void Cancel()
        {
        }

        protected virtual void EnsureChannel()
        {
            if (this.importerService != null) return;

            // The pipe address is a resource string whose key comes from the string table.
            string address = CommonResourceManager.Instance.GetResourceString(Localization.StringTable.GetString(31996));
            var channelFactory = new System.ServiceModel.ChannelFactory<IDHImporterService>(new System.ServiceModel.NetNamedPipeBinding(), new System.ServiceModel.EndpointAddress(address));
            this.importerService = channelFactory.CreateChannel();
        }

        protected virtual string GetSessionId(HandContext data)
        {
            var gameDescription = data.GetHandHistory().GameDescription;

            if (gameDescription == null)
            {
                return data.GetWindowHandle().ToString();
            }
            else if (gameDescription.IsTournament && gameDescription.Tournament != null)
            {
                return gameDescription.Tournament.TournamentId;
            }

            return string.Format(Localization.StringTable.GetString(8316), data.GetWindowHandle(), gameDescription.Identifier);
        }
    }
}
