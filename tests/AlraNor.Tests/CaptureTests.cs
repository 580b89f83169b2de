using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using AlraNor.BLLs.CaptureProcess;
using CaptureHandling;
using Feeds;
using Microsoft.Practices.ServiceLocation;
using Observing;
using PacketCaptureHandlers;
using PacketDotNet;
using ServiceContracts;
using Sessions;
using SharpPcap;
using Xunit;

namespace AlraNor.Tests
{
    /// <summary>
    /// Every test class in the "app" collection runs one after another, so they can share the
    /// fixture's service locator, feed and settings store without racing.
    /// </summary>
    [Collection("app")]
    public class CaptureTests
    {
        private static readonly IPAddress Near = IPAddress.Parse("127.0.0.1");
        private static readonly IPAddress Far = IPAddress.Parse("127.0.0.2");
        /// <summary>
        /// This is the limit for every spin-wait on a worker thread. A wait that runs out returns
        /// false and fails its Assert instead of hanging the run.
        /// </summary>
        private static readonly TimeSpan Bound = TimeSpan.FromSeconds(15);

        [Fact]
        public void ClientPortTcpPayloadReachesTheAttachedFilterWithEndpointsTimeAndSequence()
        {
            WithRunningFilter((capture, filter) =>
            {
                // A TCP segment with payload, between local port 51000 and port 4000. The tests
                // expect this port pairing to be accepted.
                capture.Dispatch(Tcp(51000, 4000, new byte[] { 1, 2, 3 }, 77));

                var packet = Assert.Single(filter.Saved);
                Assert.Equal(new byte[] { 1, 2, 3 }, packet.GetPayload());
                Assert.Equal(new IPEndPoint(Near, 51000), packet.Source);
                Assert.Equal(new IPEndPoint(Far, 4000), packet.GetDestination());
                Assert.Equal(77, packet.GetSequence());
                // The frame is stamped with DateTime.UtcNow when it is built, so its timestamp
                // must lie within the last minute.
                Assert.InRange(packet.GetTimestamp(), DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
            });
        }

        [Fact]
        public void OnlyNonEmptyTcpFromOrToAClientPortReachesARunningFilter()
        {
            WithRunningFilter((capture, filter) =>
            {
                // Each of these is rejected: the wrong port, an empty payload, and UDP instead of
                // TCP.
                capture.Dispatch(Tcp(51000, 4001, new byte[] { 1 }, 1));
                capture.Dispatch(Tcp(51000, 4000, new byte[0], 2));
                capture.Dispatch(Udp(51000, 4000, new byte[] { 3 }));
                Assert.Empty(filter.Saved);

                // The reverse direction, from port 4000, is accepted too.
                capture.Dispatch(Tcp(4000, 51000, new byte[] { 4 }, 4));
                Assert.Equal(4, Assert.Single(filter.Saved).GetSequence());

                // After the filter stops, a frame that would otherwise match must not be saved.
                filter.Stop();
                Assert.True(SpinWait.SpinUntil(() => !filter.IsRunning, Bound));
                capture.Dispatch(Tcp(4000, 51000, new byte[] { 5 }, 5));
                Assert.Single(filter.Saved);
            });
        }

        [Fact]
        public void FeedStartRunsAndStopEndsTheCaptureAndHandCaptureWorkers()
        {
            // This is a private feed, not the shared one, so starting and stopping it leaves other
            // tests' services alone.
            var feed = new ObservableFeed();
            feed.Add<ISession>();
            feed.Add<ICaptureHandler>();
            var capture = (IBackgroundService)feed.Fetch<ISession>();
            var hands = feed.Fetch<ICaptureHandler>();
            try
            {
                feed.Start();
                Assert.True(SpinWait.SpinUntil(() => capture.IsRunning && hands.IsRunning, Bound));

                feed.Stop();
                Assert.True(SpinWait.SpinUntil(() => !capture.IsRunning && !hands.IsRunning, Bound));
                Assert.True(feed.IsPaused());
            }
            finally
            {
                // Stop is called again here so that a failed assertion never leaves workers
                // running before Reset.
                feed.Stop();
                feed.Reset();
            }

            // After Reset, fetching a type that was added earlier gives null.
            Assert.Null(feed.Fetch<ISession>());
        }

        [Fact]
        public void TwoQuickStartsRunTheWorkerOnceAndAFailedRunStops()
        {
            var worker = new CountingMonitor();
            // Two back-to-back starts must produce a single run.
            worker.Start();
            worker.Start();
            Assert.True(SpinWait.SpinUntil(() => worker.IsRunning && worker.Runs == 1, Bound));
            worker.Stop();
            Assert.True(SpinWait.SpinUntil(() => !worker.IsRunning, Bound));
            Assert.Equal(1, worker.Runs);

            // OnRun throws after counting, so the second run is counted and the worker must still
            // end up not running.
            worker.Fail = true;
            worker.Start();
            Assert.True(SpinWait.SpinUntil(() => worker.Runs == 2 && !worker.IsRunning, Bound));
        }

        /// <summary>
        /// Keeps a recording hand capture in the shared feed, attaches it to a capture session as
        /// the program does, runs it for the body, then stops it and empties the feed.
        /// </summary>
        private static void WithRunningFilter(Action<ExposedCapture, RecordingHandCapture> body)
        {
            var feed = ServiceLocator.Current.GetInstance<IObservableFeed>();
            feed.Add<RecordingHandCapture>();
            // The assertions inspect this fetched instance, so it must be the one the capture
            // below attaches by type.
            var filter = feed.Fetch<RecordingHandCapture>();
            try
            {
                using (var capture = new ExposedCapture())
                {
                    capture.Attach<RecordingHandCapture>();
                    filter.Start();
                    Assert.True(SpinWait.SpinUntil(() => filter.IsRunning, Bound));
                    body(capture, filter);
                }
            }
            finally
            {
                filter.Stop();
                // The result is ignored so that a worker stuck in cleanup cannot hide the body's
                // own failure, and Reset still runs.
                SpinWait.SpinUntil(() => !filter.IsRunning, Bound);
                feed.Reset();
            }
        }

        private static RawCapture Tcp(ushort from, ushort to, byte[] payload, uint sequence)
            => Frame(new TcpPacket(from, to) { SequenceNumber = sequence, PayloadData = payload });

        private static RawCapture Udp(ushort from, ushort to, byte[] payload)
            => Frame(new PacketDotNet.UdpPacket(from, to) { PayloadData = payload });

        private static RawCapture Frame(TransportPacket transport)
        {
            // The TCP packet is attached to its IP parent before its values are computed, because
            // its checksum covers the IP addresses.
            var ip = new IPv4Packet(Near, Far) { PayloadPacket = transport };
            var eth = new EthernetPacket(new PhysicalAddress(new byte[6]), new PhysicalAddress(new byte[6]), EthernetType.IPv4) { PayloadPacket = ip };
            // Inner layer first: the IP length includes the transport bytes, so the transport must
            // be final before the IP header is computed.
            transport.UpdateCalculatedValues();
            ip.UpdateCalculatedValues();
            return new RawCapture(LinkLayers.Ethernet, new PosixTimeval(DateTime.UtcNow), eth.Bytes);
        }

        private sealed class CountingMonitor : DeviceDiscovery.EmulatorMonitor
        {
            public int Runs;
            public bool Fail;

            protected override void OnRun()
            {
                // Interlocked is used because OnRun runs on the worker thread while the test
                // thread reads Runs.
                Interlocked.Increment(ref Runs);
                if (Fail)
                {
                    throw new InvalidOperationException("run failed");
                }

                base.OnRun();
            }
        }

        private sealed class ExposedCapture : PacketCaptureService
        {
            /// <summary>
            /// This exposes the protected dispatch so frames can be fed in without a capture
            /// device.
            /// </summary>
            public void Dispatch(RawCapture frame) => DispatchPacket(frame);
        }

        /// <summary>
        /// The program's hand capture, recording what reaches its Save.
        /// </summary>
        private sealed class RecordingHandCapture : HandCaptureService
        {
            public List<NetworkPackets.UdpPacket> Saved { get; } = new List<NetworkPackets.UdpPacket>();

            public override void Save(NetworkPackets.UdpPacket packet)
            {
                Saved.Add(packet);
                // Base is called so that the program's own saving still runs after recording.
                base.Save(packet);
            }
        }
    }
}
