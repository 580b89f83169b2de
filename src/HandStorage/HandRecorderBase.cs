/*
 * Base for packet filters that collect parsed hands into batches keyed by hand id and import them.
 * Enqueue starts one delayed task per new hand id; after two seconds the task passes a copy of the
 * gathered records to ProcessBatch and removes the id. ProcessBatch shares hole cards between
 * records of the same hand, lets the subclass resolve players and imports each record.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PacketDotNet;
using AlraNor.Common.Linq;
using BackgroundWorkers;
using PacketFiltering;
using Hooks;
using Components;
using ServiceContracts;
using HandHistoryImport;
using HandContexts;

namespace HandStorage
{
    internal abstract class HandRecorderBase : BackgroundWorkerBase, IPacketFilter, IHookService, IWorkerHost, IBackgroundService, IDisposable
    {
        /// <summary>
        /// A subclass must assign this before any batch is processed, because ProcessBatch calls it
        /// on every record.
        /// </summary>
        protected IHandHistoryImporter Importer;

        protected HandRecorderBase()
        {
        }

        public abstract void Save(NetworkPackets.UdpPacket packet);

        public abstract bool Matches(TcpPacket packet, IPPacket ipPacket);

        protected abstract HandHistories.Objects.Players.PlayerList ResolvePlayers(HandHistories.Objects.Hand.HandHistory hand);

        protected virtual void Enqueue(HandContext context, ConcurrentDictionary<long, List<HandContext>> batches)
        {
            var handId = context.GetHandHistory().HandId;
            List<HandContext> hands;
            if (!batches.TryGetValue(handId, out hands))
            {
                hands = new List<HandContext>();
                // The new list is stored whether the key is absent or present, so this call and
                // the task below share the same list.
                batches.AddOrUpdate(handId, hands, (key, prev) => hands);
                Task.Run(() =>
                {
                    try
                    {
                        // If cancellation arrives during the delay, the batch is dropped without
                        // processing; finally still removes the key.
                        Task.Delay(2000).Wait(cancellationSource.Token);
                        // ToList processes a copy, so records added to the live list after this
                        // point are not imported.
                        ProcessBatch(hands.ToList());
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    finally
                    {
                        List<HandContext> removed;
                        // Once removed, a later record with the same hand id starts a new batch
                        // and a new timer.
                        batches.TryRemove(handId, out removed);
                    }
                });
            }
            hands.Add(context);
        }

        /// <summary>
        /// Example: two records of one hand where only one has seat 3's hole cards; the other
        /// record receives them before import. DistinctBy keeps the first record's cards per seat.
        /// </summary>
        protected virtual void ProcessBatch(List<HandContext> hands)
        {
            //Buffering information about hole cards.
            var holeCards = hands.SelectMany(x => x.GetHandHistory().Players)
                .Where(x => x.hasHoleCards)
                .DistinctBy(x => x.SeatNumber)
                .ToDictionary(x => x.SeatNumber, x => x.HoleCards);

            foreach (var hand in hands)
            {
                hand.GetHandHistory().Players.ForEach(player =>
                {
                    // If we could not get hole cards for player, but they are available in another record of the hand, we are taking them.
                    if (!player.hasHoleCards && holeCards.ContainsKey(player.SeatNumber))
                    {
                        player.HoleCards = holeCards[player.SeatNumber];
                    }
                });
                // Runs after hole cards are merged, so ResolvePlayers sees the completed cards.
                hand.GetHandHistory().Players = ResolvePlayers(hand.GetHandHistory());
                Importer.Import(hand);
            }
        }
    }
}
