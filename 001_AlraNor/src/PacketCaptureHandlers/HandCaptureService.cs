using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using HandHistories.Objects.Hand;
using Microsoft.Practices.ServiceLocation;
using Newtonsoft.Json.Converters;
using AlraNor.Common.Extensions;
using AlraNor.Common.Log;
using AlraNor.Importers.PPPoker.Model;
using ProtoBuf;
using IPPacket = PacketDotNet.IPPacket;
using TcpPacket = PacketDotNet.TcpPacket;

namespace PacketCaptureHandlers
{
    internal class HandCaptureService : HandStorage.HandRecorderBase, PacketHandling.IPacketHandler,
        PacketFiltering.IPacketFilter, CaptureHandling.ICaptureHandler, Hooks.IHookService, Components.IWorkerHost,
        ServiceContracts.IBackgroundService, IDisposable
    {
        private readonly Licensing2.ILicenseManager licenseManager;
        private readonly BatchQueue.ThrottledQueue packetQueue;
        protected Commands.ICommandSet MessageSender;
        private readonly Dictionary<int, int> heroSeatByTableSize;
        public override string WorkerName()
        {
            return "AlraNor";
        }

        public HandCaptureService()
        {
            packetQueue = new BatchQueue.ThrottledQueue();
            licenseManager = ServiceLocator.Current.GetInstance<Licensing2.ILicenseManager>();
            heroSeatByTableSize = new Dictionary<int, int>
            {
                { 2, 2 }, //// Heads-up
                { 3, 2 }, //// 3max
                { 6, 3 }, //// 6max
                { 9, 5 } //// 9max
            };
        }

        public override bool Matches(TcpPacket a, IPPacket c)
        {
            return ClientConnections.ClientPorts.Values.Contains(a.SourcePort) ||
                   ClientConnections.ClientPorts.Values.Contains(a.DestinationPort);
        }

        public override void Save(NetworkPackets.UdpPacket a)
        {
            packetQueue.Enqueue(a);
        }

        protected override void OnRun()
        {
            try
            {
                ConfigureSender();
                ConfigureStorage();
                ProcessPackets();
            }
            catch (Exception e)
            {
                LogProvider.Log.Error(this, "运行抓牌时出现异常", e);
            }

            packetQueue.Clear();
            MessageSender?.Start();
            RaiseStopped();
        }

        protected virtual void ConfigureSender()
        {
            var udpReader = new UdpChannels.UdpChannelSettings();
            udpReader.SetHost(Localization.StringTable.Get(39138));
            udpReader.SetPort(Localization.StringTable.Get(39160));
            udpReader.SetRemoteHost(Localization.StringTable.Get(39180));
            udpReader.SetPath(Localization.StringTable.Get(20398));
            udpReader.SetRemotePort(Localization.StringTable.Get(39222));
            udpReader.SetBufferSize(10);

            MessageSender = ServiceLocator.Current.GetInstance<Commands.ICommandSet>();
            MessageSender.Execute(udpReader);
            MessageSender.Close();
        }

        protected void ConfigureStorage()
        {
            var o = GetAppServices().GetSettings();
            Store = ServiceLocator.Current
                .GetInstance<HandHistoryImport.IHandHistoryImporter>(
                    Exporting.ExportNameFormatter.FormatFileName(o.Database, o.OutputFormat));
            Store.SetBusy(IsAdvancedLogging());
        }

        protected void ProcessPackets()
        {
            var windowLocator =
                ServiceLocator.Current.GetInstance<ProcessHooks.WindowLocatorBase>();
            var recordFinder =
                ServiceLocator.Current.GetInstance<RecordFinding.IRecordFinder<SearchModels.PackageEnvelope>>
                    ();
            var handConverter = ServiceLocator.Current.GetInstance<PPPokerBase.HandConverterBase>();
            var processLauncher =
                ServiceLocator.Current.GetInstance<ProcessControl.IProcessLauncher>();

            var activeHandles = new HashSet<IntPtr>();
            var pendingHands =
                new ConcurrentDictionary<long,
                    List<HandContexts.HandContext>>();
            while (!cancellationSource.IsCancellationRequested)
            {
                try
                {
                    if (!packetQueue.TryDequeue(out var rowData))
                    {
                        Task.Delay(100).Wait();
                        continue;
                    }

                    if (IsExtraLogging())
                    {
                        DumpPacket(rowData, Localization.StringTable.Get(39260));
                    }

                    if (!recordFinder.FindRecords(rowData, out var packets))
                    {
                        continue;
                    }

                    foreach (var payload in packets)
                    {
                        var app = processLauncher.Launch(rowData);

                        if (!IsRelevantPackage(payload))
                        {
                            continue;
                        }

                        var localHwnd = windowLocator.FindWindow(app, payload);
                        payload.WindowHandle = (int)localHwnd;
                        payload.ProcessId = app?.Id ?? 0;

                        if (IsAdvancedLogging())
                        {
                            SendJsonMessage(payload);
                        }

                        if (localHwnd != IntPtr.Zero && ShouldTrackPackage(payload) && !activeHandles.Contains(
                            localHwnd))
                        {
                            activeHandles.Add(localHwnd);
                            if (payload.PackageType == PackageType.EnterRoomRSP ||
                                handConverter.IsTableActive(
                                    payload))
                            {
                                LogProvider.Log.Info(this, $"进入牌局: {payload.TableId} {localHwnd}, localIp: {payload.Seat}");
                                Store.PostText(Localization.StringTable.Get(39344),
                                               localHwnd);
                            }
                            else
                            {
                                LogProvider.Log.Info(this, $"进入牌局（未识别到明确的进入房间）: {payload.TableId} {localHwnd}, localIp: {payload.Seat}");
                                Store.PostKey(Localization.StringTable.Get(39580),
                                              localHwnd);
                            }
                        }

                        if (handConverter.TryGetHandHistory(payload, localHwnd, out var handHistory))
                        {
                            var booleanValue = handConverter.IsTableVisible(payload);
                            LogProvider.Log.Info(this,
                                $"保存手牌（新协议 HandId:{handHistory.HandId} TableName:{handHistory.TableName} Type:{handHistory.GameDescription?.Identifier} PID:{app?.Id ?? 0} ClintHwnd:{localHwnd}, localIp: {payload.Seat}, IsMTT: {booleanValue}）}}");

                            var newWithHwnd = new HandContexts.HandContext();
                            newWithHwnd.SetHandId(localHwnd.ToInt32());
                            newWithHwnd.SetHandHistory(handHistory);
                            newWithHwnd.SetWindowHandle(booleanValue ? localHwnd : IntPtr.Zero);

                            if (!licenseManager.IsHandWithinLicenseLimits(handHistory))
                            {
                                LogProvider.Log.Info(this,
                                    $"保存手牌 BB识别不了 handId {handHistory.HandId} bb {handHistory.GameDescription.Limit.BigBlind}  hwnd {localHwnd}, localIp: {payload.Seat}");
                                Store.PostKey(Localization.StringTable.Get(40008),
                                              localHwnd);
                                continue;
                            }
                            Enqueue(newWithHwnd, pendingHands);
                        }

                        if (payload.PackageType == PackageType.LeaveRoomRSP ||
                            payload.PackageType == PackageType.TableGameOverRSP)
                        {
                            LogProvider.Log.Info(this,
                                $"离开牌局: {payload.TableId} {localHwnd}, localIp: {payload.Seat}");
                            windowLocator.ForgetWindow(app, payload);
                            ScheduleHandleRemoval(localHwnd);
                            activeHandles.Remove(localHwnd);
                        }
                    }
                }
                catch (Exception er)
                {
                    LogProvider.Log.Error(this, "解析出牌逻辑时出错", er);
                }
            }

            Store.ActivateWindows(activeHandles.ToArray());
            Store.Cancel();
        }

        protected virtual void TryHandlePayload<TPayload>(SearchModels.PackageEnvelope a,
                                                          Action<TPayload> c, Action e)
        {
            if (SerializationHelper.TryDeserialize<TPayload>(
                    a.Body, out var payload))
            {
                c?.Invoke(payload);
            }
            else
            {
                LogProvider.Log.Warn(this, $"反序列化 {typeof(TPayload)} 不成功");
                e?.Invoke();
            }
        }

        protected static bool IsRelevantPackage(SearchModels.PackageEnvelope a)
        {
            switch (a.PackageType)
            {
                case PackageType.ActionBRC:
                case PackageType.BlindStatusBRC:
                case PackageType.ChangeTableRSP:
                case PackageType.DealerInfoRSP:
                case PackageType.EnterRoomRSP:
                case PackageType.GetUserMarksREQ:
                case PackageType.GetUserMarksRSP:
                case PackageType.HandCardRSP:
                case PackageType.LeaveRoomRSP:
                case PackageType.RoundStartBRC:
                case PackageType.RoundOverBRC:
                case PackageType.SelUserInfoRSP:
                case PackageType.ShowHandRSP:
                case PackageType.ShowMyCardBRC:
                case PackageType.SitDownBRC:
                case PackageType.SitDownRSP:
                case PackageType.StandUpBRC:
                case PackageType.TableGameOverRSP:
                case PackageType.UserSngOverRSP:
                case PackageType.WinnerRSP:
                case PackageType.RunItMultiTimesResultBRC:
                case PackageType.EvChopInfoBRC:
                    return true;
                default:
                    return false;
            }
        }

        protected static bool ShouldTrackPackage(SearchModels.PackageEnvelope a)
        {
            return a.PackageType != PackageType.SelUserInfoRSP && a.PackageType != PackageType.GetUserMarksREQ &&
                   a.PackageType != PackageType.GetUserMarksRSP;
        }

        protected virtual void SendJsonMessage(SearchModels.PackageEnvelope a)
        {
            try
            {
                using (var memoryStream = new MemoryStream())
                {
                    Serializer.Serialize(memoryStream, a);

                    var packetJson = Convert.ToBase64String(memoryStream.ToArray());

                    MessageSender.Open(packetJson);
                }
            }
            catch (Exception er)
            {
                LogProvider.Log.Error(this, $"当前协议类型 {a.PackageType}", er);
            }
        }

        protected virtual void SendJsonMessage<TContent>(SearchModels.PackageEnvelope a)
        {
            try
            {
                if (a.PackageType == PackageType.HeartBeatREQ || a.PackageType == PackageType.HeartBeatRSP)
                {
                    return;
                }

                if (!SerializationHelper.TryDeserialize<TContent>(
                        a.Body, out var packetJson))
                {
                    LogProvider.Log.Warn(this, $"反序列化 {typeof(TContent)} 不成功");
                }

                var publicPayloadJson = new PacketRecord<TContent>();
                publicPayloadJson.SetKind(a.PackageType);
                publicPayloadJson.Direction = a.Direction;
                publicPayloadJson.SetSeat(a.Seat);
                publicPayloadJson.SetProcessId(a.ProcessId);
                publicPayloadJson.SetWindowHandle(a.WindowHandle);
                publicPayloadJson.Content = packetJson;
                publicPayloadJson.SetCapturedAt(a.CapturedAt);
                publicPayloadJson.SetTableId(a.TableId);
                publicPayloadJson.SetSequence(a.Sequence);

                var jsonString_1 = Newtonsoft.Json.JsonConvert.SerializeObject(publicPayloadJson, Newtonsoft.Json.Formatting.Indented, new StringEnumConverter());
                MessageSender.Open(jsonString_1);
            }
            catch (Exception er)
            {
                LogProvider.Log.Error(this, $"当前协议类型 {a.PackageType}", er);
            }
        }

        private void DumpPacket(NetworkPackets.UdpPacket a, string c)
        {
            var str = Path.Combine(Localization.StringTable.Get(20398),
                                  a.ToString().Replace(Localization.StringTable.Get(9050),
                                                       Localization.StringTable.Get(7376))
                                      .Replace(Localization.StringTable.Get(40374),
                                               Localization.StringTable.Get(1236))) + c;

            var parser = new PbPacketParsing.PbPacketParser();

            var stringBuilder = new StringBuilder();

            stringBuilder.AppendLine(Localization.StringTable.Get(40382));
            stringBuilder.AppendLine($"Port={a.GetTimestamp()}");
            stringBuilder.AppendLine($"Date={DateTime.Now}");
            stringBuilder.AppendLine($"TimeStamp={DateTime.Now.Ticks}");
            stringBuilder.AppendLine($"PacketLength={a.GetSequence()}");
            stringBuilder.AppendLine($"ProtoID={(parser.StartsWithHeader(a.GetPayload()) ? parser.GetFrameLength(a.GetPayload()) : 0)}");
            stringBuilder.AppendLine($"FullLength={a.GetPayload().Length}");
            stringBuilder.AppendLine(Localization.StringTable.Get(40696));
            stringBuilder.AppendLine(Localization.StringTable.Get(40710));
            stringBuilder.AppendLine(BitConverter.ToString(a.GetPayload())
                                      .Replace(Localization.StringTable.Get(1236),
                                               Localization.StringTable.Get(3354)));
            stringBuilder.AppendLine(Localization.StringTable.Get(40778));
            stringBuilder.AppendLine(Localization.StringTable.Get(40846));
            File.AppendAllText(str, stringBuilder.ToString());
        }

        protected override HandHistories.Objects.Players.PlayerList ResolvePlayers(HandHistory a)
        {
            var players = a.Players;
            var maxPlayers = a.GameDescription.SeatType.MaxPlayers;
            var seatNumber = a.Hero?.SeatNumber ?? 0;

            // 1V1 = 2 , 3Max = 3 , 6Max = 6 , 9Max = 9 modelMaxPlayer
            if (seatNumber != 0 && heroSeatByTableSize.ContainsKey(maxPlayers))
            {
                var step = (heroSeatByTableSize[maxPlayers] - seatNumber) % maxPlayers;
                foreach (var player in players)
                {
                    player.SeatNumber = CalculatedPlace(player.SeatNumber, step, maxPlayers);
                }

                a.DealerButtonPosition = CalculatedPlace(a.DealerButtonPosition, step, maxPlayers);
            }

            return players;
        }

        protected virtual void ScheduleHandleRemoval(IntPtr a)
        {
            Task.Run(() =>
            {
                Task.Delay(4000).Wait();
                Store.ActivateWindows(new[] { a });
            });
        }

        private static int CalculatedPlace(int a, int c, int e)
        {
            return (a + c + e - 1) % e + 1;
        }

        private class PacketRecord<TContent>
        {
            private PackageType kind;
            private PacketDirections.PacketDirection direction;
            private int seat;
            private DateTime capturedAt;
            private long sequence;
            private int tableId;
            private int processId;
            private int windowHandle;
            private TContent content;

            public PackageType GetKind()
            {
                return kind;
            }

            public void SetKind(PackageType a)
            {
                kind = a;
            }

            public PacketDirections.PacketDirection Direction
            {
                get { return direction; }
                set { direction = value; }
            }

            public int GetSeat()
            {
                return seat;
            }

            public void SetSeat(int a)
            {
                seat = a;
            }

            public DateTime GetCapturedAt()
            {
                return capturedAt;
            }

            public void SetCapturedAt(DateTime a)
            {
                capturedAt = a;
            }

            public long GetSequence()
            {
                return sequence;
            }

            public void SetSequence(long a)
            {
                sequence = a;
            }

            public int GetTableId()
            {
                return tableId;
            }

            public void SetTableId(int a)
            {
                tableId = a;
            }

            public int GetProcessId()
            {
                return processId;
            }

            public void SetProcessId(int a)
            {
                processId = a;
            }

            public int GetWindowHandle()
            {
                return windowHandle;
            }

            public void SetWindowHandle(int a)
            {
                windowHandle = a;
            }

            public TContent Content
            {
                get { return content; }
                set { content = value; }
            }
        }
    }
}
