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
    /// <summary>
    /// Drains queued packets on the worker, pulls package envelopes out of them, ties each to the
    /// local client window and process, and passes finished hands to the importer.
    /// </summary>
    internal class HandCaptureService : HandStorage.HandRecorderBase, PacketHandling.IPacketHandler,
        PacketFiltering.IPacketFilter, CaptureHandling.ICaptureHandler, Hooks.IHookService, Components.IWorkerHost,
        ServiceContracts.IBackgroundService, IDisposable
    {
        private readonly Licensing2.ILicenseManager licenseManager;
        private readonly BatchQueue.ThrottledQueue packetQueue;
        protected Commands.ICommandSet MessageSender;
        /// <summary>
        /// Seat the hero is moved to, keyed by table size; ResolvePlayers rotates every seat by the
        /// same step. Table sizes not listed keep their numbering.
        /// </summary>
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

        /// <summary>
        /// Either port matching a known client port counts, so traffic in both directions of a
        /// client connection is taken.
        /// </summary>
        public override bool Matches(TcpPacket tcpPacket, IPPacket ipPacket)
        {
            return ClientConnections.ClientPorts.Values.Contains(tcpPacket.SourcePort) ||
                   ClientConnections.ClientPorts.Values.Contains(tcpPacket.DestinationPort);
        }

        /// <summary>
        /// Only queues the packet; all decoding happens in ProcessPackets on the worker.
        /// </summary>
        public override void Save(NetworkPackets.UdpPacket packet)
        {
            packetQueue.Enqueue(packet);
        }

        /// <summary>
        /// The cleanup after the try always runs, even when setup or the loop throws: queue
        /// cleared, sender reset, stop raised. The sender is configured first because
        /// SendJsonMessage uses it inside the loop.
        /// </summary>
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
            MessageSender?.Reset();
            RaiseStopped();
        }

        protected virtual void ConfigureSender()
        {
            var channelSettings = new UdpChannels.UdpChannelSettings();
            channelSettings.SetHost(Localization.StringTable.Get(39138));
            channelSettings.SetPort(Localization.StringTable.Get(39160));
            channelSettings.SetRemoteHost(Localization.StringTable.Get(39180));
            channelSettings.SetPath(Localization.StringTable.Get(20398));
            channelSettings.SetRemotePort(Localization.StringTable.Get(39222));
            channelSettings.SetBufferSize(10);

            MessageSender = ServiceLocator.Current.GetInstance<Commands.ICommandSet>();
            MessageSender.Configure(channelSettings);
            MessageSender.Close();
        }

        protected void ConfigureStorage()
        {
            var settings = GetSettingsStore().GetSettings();
            Importer = ServiceLocator.Current
                .GetInstance<HandHistoryImport.IHandHistoryImporter>(
                    Exporting.ExportNameFormatter.FormatFileName(settings.Database, settings.OutputFormat));
            Importer.SetBusy(IsAdvancedLogging());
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

            // Windows already announced to the importer. Each window is announced once until a
            // leave or game-over package removes it; any still here at cancellation are released
            // after the loop.
            var activeHandles = new HashSet<IntPtr>();
            var pendingHands =
                new ConcurrentDictionary<long,
                    List<HandContexts.HandContext>>();
            // Exceptions are caught per packet, so one bad packet never ends the loop.
            while (!cancellationSource.IsCancellationRequested)
            {
                try
                {
                    if (!packetQueue.TryDequeue(out var packet))
                    {
                        // Empty queue: wait 100 ms before polling again, so cancellation is
                        // noticed within about that delay.
                        Task.Delay(100).Wait();
                        continue;
                    }

                    if (IsExtraLogging())
                    {
                        DumpPacket(packet, Localization.StringTable.Get(39260));
                    }

                    // Packets with no recognised records are dropped here.
                    if (!recordFinder.FindRecords(packet, out var envelopes))
                    {
                        continue;
                    }

                    foreach (var payload in envelopes)
                    {
                        // The process can be null; ProcessId then falls back to 0.
                        var process = processLauncher.Launch(packet);

                        // Types outside the IsRelevantPackage list skip window lookup, logging and
                        // hand building.
                        if (!IsRelevantPackage(payload))
                        {
                            continue;
                        }

                        var localHwnd = windowLocator.FindWindow(process, payload);
                        payload.WindowHandle = (int)localHwnd;
                        payload.ProcessId = process?.Id ?? 0;

                        if (IsAdvancedLogging())
                        {
                            SendJsonMessage(payload);
                        }

                        // A zero handle never registers. SelUserInfoRSP and GetUserMarks packages
                        // are relevant but must not mark a window as joined.
                        if (localHwnd != IntPtr.Zero && ShouldTrackPackage(payload) && !activeHandles.Contains(
                            localHwnd))
                        {
                            activeHandles.Add(localHwnd);
                            // EnterRoomRSP or a table the converter reports active gets PostText;
                            // any other first package gets PostKey instead.
                            if (payload.PackageType == PackageType.EnterRoomRSP ||
                                handConverter.IsTableActive(
                                    payload))
                            {
                                LogProvider.Log.Info(this, $"进入牌局: {payload.TableId} {localHwnd}, localIp: {payload.Seat}");
                                Importer.PostText(Localization.StringTable.Get(39344),
                                               localHwnd);
                            }
                            else
                            {
                                LogProvider.Log.Info(this, $"进入牌局（未识别到明确的进入房间）: {payload.TableId} {localHwnd}, localIp: {payload.Seat}");
                                Importer.PostKey(Localization.StringTable.Get(39580),
                                              localHwnd);
                            }
                        }

                        if (handConverter.TryGetHandHistory(payload, localHwnd, out var handHistory))
                        {
                            var isTableVisible = handConverter.IsTableVisible(payload);
                            LogProvider.Log.Info(this,
                                $"保存手牌（新协议 HandId:{handHistory.HandId} TableName:{handHistory.TableName} Type:{handHistory.GameDescription?.Identifier} PID:{process?.Id ?? 0} ClintHwnd:{localHwnd}, localIp: {payload.Seat}, IsMTT: {isTableVisible}）}}");

                            var handContext = new HandContexts.HandContext();
                            handContext.SetHandId(localHwnd.ToInt32());
                            handContext.SetHandHistory(handHistory);
                            // The window handle goes into the context only when the table is
                            // visible; otherwise it is zero.
                            handContext.SetWindowHandle(isTableVisible ? localHwnd : IntPtr.Zero);

                            // A hand outside the license limits is not queued, and the continue
                            // also skips the leave-room check below for this envelope.
                            if (!licenseManager.IsHandWithinLicenseLimits(handHistory))
                            {
                                LogProvider.Log.Info(this,
                                    $"保存手牌 BB识别不了 handId {handHistory.HandId} bb {handHistory.GameDescription.Limit.BigBlind}  hwnd {localHwnd}, localIp: {payload.Seat}");
                                Importer.PostKey(Localization.StringTable.Get(40008),
                                              localHwnd);
                                continue;
                            }
                            Enqueue(handContext, pendingHands);
                        }

                        // Leaving or game over: forget the window, release it after a delay, and
                        // drop it from activeHandles so a later entry is announced again.
                        if (payload.PackageType == PackageType.LeaveRoomRSP ||
                            payload.PackageType == PackageType.TableGameOverRSP)
                        {
                            LogProvider.Log.Info(this,
                                $"离开牌局: {payload.TableId} {localHwnd}, localIp: {payload.Seat}");
                            windowLocator.ForgetWindow(process, payload);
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

            // Windows still active at cancellation are released together before the importer is
            // cancelled.
            Importer.ReleaseWindows(activeHandles.ToArray());
            Importer.Cancel();
        }

        /// <summary>
        /// Deserialises the body as TPayload; success calls onParsed, failure logs a warning and
        /// calls onFailed. Either callback may be null.
        /// </summary>
        protected virtual void TryHandlePayload<TPayload>(SearchModels.PackageEnvelope envelope,
                                                          Action<TPayload> onParsed, Action onFailed)
        {
            if (SerializationHelper.TryDeserialize<TPayload>(
                    envelope.Body, out var payload))
            {
                onParsed?.Invoke(payload);
            }
            else
            {
                LogProvider.Log.Warn(this, $"反序列化 {typeof(TPayload)} 不成功");
                onFailed?.Invoke();
            }
        }

        /// <summary>
        /// Package types worth processing; every other type, heartbeats included, is ignored by the
        /// loop.
        /// </summary>
        protected static bool IsRelevantPackage(SearchModels.PackageEnvelope envelope)
        {
            switch (envelope.PackageType)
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

        /// <summary>
        /// Types that may be relevant but never register a window.
        /// </summary>
        protected static bool ShouldTrackPackage(SearchModels.PackageEnvelope envelope)
        {
            return envelope.PackageType != PackageType.SelUserInfoRSP && envelope.PackageType != PackageType.GetUserMarksREQ &&
                   envelope.PackageType != PackageType.GetUserMarksRSP;
        }

        /// <summary>
        /// Sends the whole envelope as protobuf-net bytes in base64. Errors are logged, not thrown,
        /// so this logging path cannot stop the loop.
        /// </summary>
        protected virtual void SendJsonMessage(SearchModels.PackageEnvelope envelope)
        {
            try
            {
                using (var memoryStream = new MemoryStream())
                {
                    Serializer.Serialize(memoryStream, envelope);

                    var packetBase64 = Convert.ToBase64String(memoryStream.ToArray());

                    MessageSender.Send(packetBase64);
                }
            }
            catch (Exception er)
            {
                LogProvider.Log.Error(this, $"当前协议类型 {envelope.PackageType}", er);
            }
        }

        /// <summary>
        /// Heartbeats are never sent. When the body fails to deserialise, the warning is logged and
        /// the record is still sent with the default Content.
        /// </summary>
        protected virtual void SendJsonMessage<TContent>(SearchModels.PackageEnvelope envelope)
        {
            try
            {
                if (envelope.PackageType == PackageType.HeartBeatREQ || envelope.PackageType == PackageType.HeartBeatRSP)
                {
                    return;
                }

                if (!SerializationHelper.TryDeserialize<TContent>(
                        envelope.Body, out var content))
                {
                    LogProvider.Log.Warn(this, $"反序列化 {typeof(TContent)} 不成功");
                }

                var record = new PacketRecord<TContent>();
                record.SetKind(envelope.PackageType);
                record.Direction = envelope.Direction;
                record.SetSeat(envelope.Seat);
                record.SetProcessId(envelope.ProcessId);
                record.SetWindowHandle(envelope.WindowHandle);
                record.Content = content;
                record.SetCapturedAt(envelope.CapturedAt);
                record.SetTableId(envelope.TableId);
                record.SetSequence(envelope.Sequence);

                // StringEnumConverter writes enum names rather than numbers.
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(record, Newtonsoft.Json.Formatting.Indented, new StringEnumConverter());
                MessageSender.Send(json);
            }
            catch (Exception er)
            {
                LogProvider.Log.Error(this, $"当前协议类型 {envelope.PackageType}", er);
            }
        }

        /// <summary>
        /// Appends a text dump of one packet to a file named from the packet's ToString plus
        /// suffix; dumping the same packet again appends to the same file.
        /// </summary>
        private void DumpPacket(NetworkPackets.UdpPacket packet, string suffix)
        {
            var dumpPath = Path.Combine(Localization.StringTable.Get(20398),
                                  packet.ToString().Replace(Localization.StringTable.Get(9050),
                                                       Localization.StringTable.Get(7376))
                                      .Replace(Localization.StringTable.Get(40374),
                                               Localization.StringTable.Get(1236))) + suffix;

            var parser = new PbPacketParsing.PbPacketParser();

            var stringBuilder = new StringBuilder();

            stringBuilder.AppendLine(Localization.StringTable.Get(40382));
            stringBuilder.AppendLine($"Port={packet.GetTimestamp()}");
            stringBuilder.AppendLine($"Date={DateTime.Now}");
            stringBuilder.AppendLine($"TimeStamp={DateTime.Now.Ticks}");
            stringBuilder.AppendLine($"PacketLength={packet.GetSequence()}");
            // Frame length is only read when the payload starts with the parser's header;
            // otherwise 0 is written.
            stringBuilder.AppendLine($"ProtoID={(parser.StartsWithHeader(packet.GetPayload()) ? parser.GetFrameLength(packet.GetPayload()) : 0)}");
            stringBuilder.AppendLine($"FullLength={packet.GetPayload().Length}");
            stringBuilder.AppendLine(Localization.StringTable.Get(40696));
            stringBuilder.AppendLine(Localization.StringTable.Get(40710));
            // BitConverter.ToString renders the payload as dash-separated hex pairs, e.g. 0A-FF,
            // before the replacement.
            stringBuilder.AppendLine(BitConverter.ToString(packet.GetPayload())
                                      .Replace(Localization.StringTable.Get(1236),
                                               Localization.StringTable.Get(3354)));
            stringBuilder.AppendLine(Localization.StringTable.Get(40778));
            stringBuilder.AppendLine(Localization.StringTable.Get(40846));
            File.AppendAllText(dumpPath, stringBuilder.ToString());
        }

        /// <summary>
        /// Rotates seat numbers so the hero sits at the seat listed for the table size, and moves
        /// the dealer button by the same step. Left unchanged when there is no hero, the hero seat
        /// is 0, or the size is not listed.
        /// </summary>
        protected override HandHistories.Objects.Players.PlayerList ResolvePlayers(HandHistory hand)
        {
            var players = hand.Players;
            var maxPlayers = hand.GameDescription.SeatType.MaxPlayers;
            var seatNumber = hand.Hero?.SeatNumber ?? 0;

            // 1V1 = 2 , 3Max = 3 , 6Max = 6 , 9Max = 9 modelMaxPlayer
            if (seatNumber != 0 && heroSeatByTableSize.ContainsKey(maxPlayers))
            {
                // C# % keeps the sign, so step can be negative. Example, 6-max with hero in seat
                // 5: step = (3 - 5) % 6 = -2; RotateSeat(5, -2, 6) = 3 and seat 1 becomes 5.
                var step = (heroSeatByTableSize[maxPlayers] - seatNumber) % maxPlayers;
                foreach (var player in players)
                {
                    player.SeatNumber = RotateSeat(player.SeatNumber, step, maxPlayers);
                }

                hand.DealerButtonPosition = RotateSeat(hand.DealerButtonPosition, step, maxPlayers);
            }

            return players;
        }

        protected virtual void ScheduleHandleRemoval(IntPtr windowHandle)
        {
            // Releases the window 4 seconds later on a pool task, so the delay never blocks the
            // capture loop.
            Task.Run(() =>
            {
                Task.Delay(4000).Wait();
                Importer.ReleaseWindows(new[] { windowHandle });
            });
        }

        /// <summary>
        /// Seats are 1-based. Adding tableSize before the modulo keeps the operand non-negative for
        /// offsets down to -(tableSize - 1). Example: RotateSeat(9, 3, 9) = (9 + 3 + 8) % 9 + 1 =
        /// 3.
        /// </summary>
        private static int RotateSeat(int seat, int offset, int tableSize)
        {
            return (seat + offset + tableSize - 1) % tableSize + 1;
        }

        /// <summary>
        /// Record serialised to JSON by SendJsonMessage&lt;TContent&gt;.
        /// </summary>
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

            public void SetKind(PackageType value)
            {
                kind = value;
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

            public void SetSeat(int value)
            {
                seat = value;
            }

            public DateTime GetCapturedAt()
            {
                return capturedAt;
            }

            public void SetCapturedAt(DateTime value)
            {
                capturedAt = value;
            }

            public long GetSequence()
            {
                return sequence;
            }

            public void SetSequence(long value)
            {
                sequence = value;
            }

            public int GetTableId()
            {
                return tableId;
            }

            public void SetTableId(int value)
            {
                tableId = value;
            }

            public int GetProcessId()
            {
                return processId;
            }

            public void SetProcessId(int value)
            {
                processId = value;
            }

            public int GetWindowHandle()
            {
                return windowHandle;
            }

            public void SetWindowHandle(int value)
            {
                windowHandle = value;
            }

            public TContent Content
            {
                get { return content; }
                set { content = value; }
            }
        }
    }
}
