/*
 * Captures traffic from every device that SharpPcap lists, turns each TCP segment that carries a
 * payload into a UdpPacket, and hands it to the first attached filter that is running and matches
 * it. OnRun loads settings, opens each device, starts one CaptureLoop task per opened session and
 * then sleeps until cancellation. On cancellation each loop closes its device and marks its
 * session stopped, and m_resume tells OnRun when the sessions have stopped before it clears them
 * and raises Stopped. Filters are fetched from the observable feed through Attach.
 */
using PacketDotNet;
using SharpPcap;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using AlraNor.Common.Log;
using System.Linq;
using System.Net;
using Microsoft.Practices.ServiceLocation;
using AlraNor.Common.Linq;
using BackgroundWorkers;
using Sessions;
using ServiceContracts;
using PacketFiltering;
using PacketCapture;
using Observing;
using SettingsStorage;
using PacketExtensions;

namespace AlraNor.BLLs.CaptureProcess
{
    internal class PacketCaptureService : BackgroundWorkerBase, ISession, IBackgroundService, IDisposable
    {
        #region Private members

        /// <summary>
        /// OpenCaptureDevices sets this and the first CaptureLoop to start resets it. A loop that
        /// finds every session stopped sets it again, and OnRun waits on it during shutdown.
        /// </summary>
        private readonly ManualResetEventSlim m_resume;

        /// <summary>
        /// DispatchPacket takes the first matching filter, so the order of Attach calls decides
        /// which filter gets a packet.
        /// </summary>
        private readonly BlockingCollection<IPacketFilter> m_listeners;

        /// <summary>
        /// Holds one session per device that opened successfully; OnRun empties it at shutdown.
        /// </summary>
        private readonly ConcurrentStack<CaptureSession> m_connections;

        /// <summary>
        /// Only controls whether discovered devices are logged; it stays false until LoadSettings
        /// reads a non-null settings object.
        /// </summary>
        private bool m_enableAdvancedLogging;

        /// <summary>
        /// Resolved once in the constructor; while it is null, Attach registers nothing.
        /// </summary>
        private readonly IObservableFeed m_Feed;

        #endregion

        #region Public constructors

        public PacketCaptureService()
        {
            m_resume = new ManualResetEventSlim();
            m_listeners = new BlockingCollection<IPacketFilter>();
            m_connections = new ConcurrentStack<CaptureSession>();
            m_Feed = ServiceLocator.Current.GetInstance<IObservableFeed>();
        }

        #endregion

        #region Public properties

        public override string WorkerName() => "Packet capture";

        #endregion

        #region Public methods

        /// <summary>
        /// Nothing is added if the feed or the fetched filter is null, and the same filter type can
        /// be attached more than once.
        /// </summary>
        public void Attach<T>() where T : IPacketFilter
        {
            if (m_Feed == null)
            {
                return;
            }

            var listener = m_Feed.Fetch<T>();
            if (listener != null)
            {
                m_listeners.Add(listener);
            }
        }

        #endregion

        #region Protected methods

        protected override void OnRun()
        {
            try
            {
                LoadSettings();
                OpenCaptureDevices();
                while (!cancellationSource.IsCancellationRequested)
                {
                    try
                    {
                        // Waiting with the token throws OperationCanceledException as soon as
                        // cancellation is requested, so shutdown does not wait out the full five
                        // seconds.
                        Task.Delay(5000).Wait(cancellationSource.Token);
                    }
                    // Task.Delay() got canceled => stop sleeping
                    catch (OperationCanceledException)
                    {
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                // A failure while loading settings or opening devices ends capture, but the
                // shutdown steps below still run.
                LogProvider.Log.Error(this, "Some error happened while packet listening, so capture would be stopped", e);
            }
            // Gives the capture loops up to 5000 ms to close their devices; after the timeout
            // shutdown continues anyway.
            m_resume.Wait(5000);
            m_connections.Clear();
            RaiseStopped();
        }

        protected void LoadSettings()
        {
            var settings = ServiceLocator.Current.GetInstance<ISettingsStore>().GetSettings();
            if (settings != null)
            {
                m_enableAdvancedLogging = settings.IsAdvancedLoggingEnabled;
            }
        }

        /// <summary>
        /// Configure underlying connection objects
        /// </summary>
        protected void OpenCaptureDevices()
        {
            // Just in case
            m_resume.Set();
            foreach (ICaptureDevice device in CaptureDeviceList.Instance)
            {
                if (m_enableAdvancedLogging)
                {
                    LogProvider.Log.Info(this, $"Found device {device.Name} - {device.Description}");
                }

                // Each device gets up to three Open attempts; after the third failure it is
                // skipped and gets no session.
                var attempt = 0;

                //trying to create listener
                while (attempt < 3)
                {
                    try
                    {
                        if (attempt > 0)
                        {
                            LogProvider.Log.Info(this, $"Creating device #{attempt + 1} - ({device.Name} - {device.Description})");
                        }
                        device
                            .Open(DeviceModes.None);
                        var conn = new CaptureSession(device);
                        conn.SetRunning(true);
                        m_connections.Push(conn);
                        break;
                    }
                    catch (Exception e)
                    {
                        LogProvider.Log.Error(this, $"Could not create device {device.Name}", e);
                        attempt++;
                    }
                }
            }
            // Loops start only after every device has been tried, so each loop sees the full
            // session list when it checks whether all sessions have stopped.
            m_connections.ForEach(SpawnProcessing);
        }

        /// <summary>
        /// Runs on a pool task for one session, polling the device until cancellation is requested.
        /// </summary>
        protected void CaptureLoop(CaptureSession conn)
        {
            if (m_resume.IsSet)
            {
                m_resume.Reset();
            }

            while (true)
            {
                // termination signal
                if (cancellationSource.IsCancellationRequested)
                {
                    try
                    {
                        conn.GetDevice().Close();
                        conn.SetRunning(false);
                    }
                    catch (Exception e)
                    {
                        LogProvider.Log.Error(this, $"Could not stop listening to device {conn.GetDevice().Name}", e);
                    }

                    if (!m_resume.IsSet)
                    {
                        // The last loop to stop releases OnRun's wait on m_resume.
                        if (m_connections.All(x => !x.IsRunning()))
                        {
                            m_resume.Set();
                        }
                    }
                    return;
                }
                try
                {
                    // Any status other than PacketRead, such as no packet being available yet,
                    // yields null.
                    var packet = conn.GetDevice().GetNextPacket(out var capture) == GetPacketStatus.PacketRead ? capture.GetPacket() : null;
                    if (packet != null)
                    {
                        DispatchPacket(packet);
                    }
                    else
                    {
                        // The pause keeps an idle device from spinning the loop.
                        Task.Delay(100).Wait();
                    }
                }
                catch (Exception e)
                {
                    // Only the first three failures per session are logged; later ones are
                    // ignored and reading continues.
                    if (conn.GetErrorCount() < 3)
                    {
                        LogProvider.Log.Error(this, $"Could not listen device {conn.GetDevice().Name} - {conn.GetDevice().Description} - repeating", e);
                        conn.SetErrorCount(conn.GetErrorCount() + 1);
                    }
                }
            }
        }

        /// <summary>
        /// Packets without both a TCP and an IP layer are dropped.
        /// </summary>
        protected void DispatchPacket(RawCapture rawCapture)
        {
            var packet = Packet.ParsePacket(rawCapture.LinkLayerType, rawCapture.Data);
            var tcpPacket = PacketExtractor.ExtractPacket<TcpPacket>(packet);
            var ipPacket = PacketExtractor.ExtractPacket<IPPacket>(packet);

            if (tcpPacket == null || ipPacket == null)
            {
                return;
            }

            // Only the first running filter that matches receives the packet; no other filter sees
            // it.
            var listener = m_listeners.FirstOrDefault(x => x.IsRunning && x.Matches(tcpPacket, ipPacket));

            if (listener == null)
            {
                return;
            }

            var payload = tcpPacket.PayloadData;

            // Segments with no data, such as bare acknowledgements, are not passed on.
            if (payload == null || payload.Length == 0)
            {
                return;
            }

            // The TCP payload, the IP addresses with the TCP ports, the capture time and the TCP
            // sequence number are copied into the UdpPacket.
            var udpPacket = new NetworkPackets.UdpPacket();
            udpPacket.SetPayload(tcpPacket.PayloadData);
            udpPacket.Source = new IPEndPoint(ipPacket.SourceAddress, tcpPacket.SourcePort);
            udpPacket.SetDestination(new IPEndPoint(ipPacket.DestinationAddress, tcpPacket.DestinationPort));
            udpPacket.SetTimestamp(rawCapture.Timeval.Date);
            udpPacket.SetSequence(tcpPacket.SequenceNumber);

            listener.Save(udpPacket);
        }

        /// <summary>
        /// Spawn thread with packet processing for it.
        /// </summary>
        private void SpawnProcessing(CaptureSession connection)
            => Task.Run(() => this.CaptureLoop(connection));

        #endregion
    }
}
