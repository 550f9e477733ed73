/*
 * Keeps the algorithms the vendor announces, the handlers subscribed to each, and the latest
 * update per algorithm. HandleMessage routes by message code: 454 creates or refreshes an
 * AlgorithmInfo in the id and type maps, and 510 stores heatmap data in the tracker. Codes 455,
 * 456, 501 and 505 become the latest message for their RequestId and go to a copy of that id's
 * handlers. Subscribe and Unsubscribe act only on ids already announced by a 454 message; the
 * first handler for an id sends a Subscribe request to the vendor and the last one leaving sends
 * an Unsubscribe. Reset empties every map and the tracker.
 */
using App.Alerts;
using com.TalnoNor.Trading.commons.cache.Algorithm;
using com.TalnoNor.Trading.message;
using TradeHistory;
using HeatmapCaching;
using Connections;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Algorithms
{
    public class AlgorithmCache
    {
        /// <summary>
        /// Outgoing channel: Subscribe and Unsubscribe send their subscription requests to the
        /// vendor through its SendToVendor.
        /// </summary>
        private readonly DataCache2 dataCache;

        private HeatmapDataCache tracker;

        /// <summary>
        /// Announced algorithms keyed by the ReportId of their 454 message; Subscribe, Unsubscribe
        /// and GetAlgorithm look ids up here.
        /// </summary>
        private readonly ConcurrentDictionary<long, AlgorithmInfo> algorithms = new ConcurrentDictionary<long, AlgorithmInfo>();

        /// <summary>
        /// Handler lists per algorithm id. An entry exists only while it has at least one handler;
        /// Subscribe and Unsubscribe change the lists under subscribersLock, and HandleMessage
        /// copies a list under the same lock before calling its handlers.
        /// </summary>
        private readonly ConcurrentDictionary<long, List<IMessageHandler>> subscribers = new ConcurrentDictionary<long, List<IMessageHandler>>();

        private readonly object subscribersLock = new object();

        /// <summary>
        /// Latest 455/456/501/505 message per RequestId, stored only when that id had handlers when
        /// the message arrived; Subscribe replays it to a handler joining an existing list.
        /// Unsubscribe leaves the entry in place.
        /// </summary>
        private readonly ConcurrentDictionary<long, AlgorithmBaseMessage> lastMessages = new ConcurrentDictionary<long, AlgorithmBaseMessage>();

        /// <summary>
        /// Algorithms grouped by type at first announcement. A later 454 for the same id updates
        /// the shared AlgorithmInfo, Type included, but leaves it in the list it was first added
        /// to.
        /// </summary>
        private readonly ConcurrentDictionary<AlgorithmType, List<AlgorithmInfo>> algorithmsByType = new ConcurrentDictionary<AlgorithmType, List<AlgorithmInfo>>();

        internal HeatmapDataCache Tracker
        {
            get { return tracker; }
            private set { tracker = value; }
        }

        public AlgorithmCache(DataCache2 dc)
        {
            this.dataCache = dc;
            this.Tracker = new HeatmapDataCache();
        }

        public void Subscribe(IMessageHandler subscriber, long algorithmId)
        {
            // The lock covers the whole if statement below; an id not yet announced does nothing
            // and sends nothing.
            lock (subscribersLock)
            if (algorithms.TryGetValue(algorithmId, out var value))
            {
                if (subscribers.TryGetValue(value.Id, out var value2))
                {
                    // A handler already in the list is not added twice, but it still receives the
                    // replay below.
                    if (!value2.Contains(subscriber))
                    {
                        value2.Add(subscriber);
                    }

                    // The replay runs while subscribersLock is still held.
                    if (lastMessages.TryGetValue(value.Id, out var value3))
                    {
                        subscriber.ProcessMessage(value3);
                    }
                }
                else
                {
                    // First handler for this id: the list is created with it and the vendor is
                    // asked to start sending updates; no stored message is replayed on this path.
                    subscribers.TryAdd(value.Id, new List<IMessageHandler> { subscriber });
                    AlgorithmSubscribeMessage subscribeMessage = new AlgorithmSubscribeMessage();
                    subscribeMessage.AlgorithmId = value.Id;
                    subscribeMessage.SubscribeType = AlgorithmSubscribeType.Subscribe;
                    this.dataCache.SendToVendor(subscribeMessage);
                }
            }
        }

        public void Unsubscribe(IMessageHandler subscriber, long algorithmId)
        {
            lock (subscribersLock)
            if (algorithms.TryGetValue(algorithmId, out var value) && subscribers.TryGetValue(value.Id, out var value2))
            {
                // Removing a handler that is not in the list changes nothing, but the count check
                // below still runs.
                if (value2.Contains(subscriber))
                {
                    value2.Remove(subscriber);
                }

                // The last handler has left: the entry is removed and the vendor is told to stop.
                // Heatmap algorithms also have their data dropped from the tracker.
                if (value2.Count == 0)
                {
                    subscribers.TryRemove(value.Id, out _);
                    AlgorithmSubscribeMessage subscribeMessage = new AlgorithmSubscribeMessage();
                    subscribeMessage.AlgorithmId = value.Id;
                    subscribeMessage.SubscribeType = AlgorithmSubscribeType.Unsubscribe;
                    this.dataCache.SendToVendor(subscribeMessage);
                    if (value.Type == AlgorithmType.Heatmap)
                    {
                        Tracker.RemoveAlgorithm(algorithmId);
                    }
                }
            }
        }

        public void HandleMessage(Message message)
        {
            switch (message.Code)
            {
                // Heatmap data is stored whatever the subscription state.
                case 510:
                    {
                        AlgorithmHeatmapMessage heatmapMessage = message as AlgorithmHeatmapMessage;
                        if (heatmapMessage != null)
                        {
                            Tracker.StoreAlgorithmData(heatmapMessage);
                        }

                        break;
                    }
                case 454:
                    {
                        AlgorithmsAvailableMessage availableMessage = message as AlgorithmsAvailableMessage;
                        if (availableMessage == null)
                        {
                            break;
                        }

                        // A known id is refreshed in place, so objects already returned by
                        // GetAlgorithm or GetAlgorithmsByType see the new values. The message
                        // fields map as read here: TotalCount gives the type, Header the name,
                        // AlgorithmIds the route ids and AlgorithmPeriods the excluded ids.
                        if (algorithms.TryGetValue(availableMessage.ReportId, out var value))
                        {
                            value.Type = (AlgorithmType)availableMessage.TotalCount;
                            value.Name = availableMessage.Header;
                            value.Status = (AlgorithmStatus)availableMessage.Status;
                            value.DataRanges = availableMessage.DataRanges;
                            value.RouteIds = availableMessage.AlgorithmIds;
                            value.ExcludedIds = availableMessage.AlgorithmPeriods;
                            break;
                        }

                        AlgorithmInfo algorithm = new AlgorithmInfo(availableMessage.ReportId, (AlgorithmType)availableMessage.TotalCount, availableMessage.Header, (AlgorithmStatus)availableMessage.Status);
                        algorithm.DataRanges = availableMessage.DataRanges;
                        algorithm.RouteIds = availableMessage.AlgorithmIds;
                        algorithm.ExcludedIds = availableMessage.AlgorithmPeriods;
                        algorithms.TryAdd(availableMessage.ReportId, algorithm);
                        // GetOrAdd returns the existing list when the type is present, and the new
                        // empty list is then discarded.
                        algorithmsByType.GetOrAdd(algorithm.Type, new List<AlgorithmInfo>()).Add(algorithm);
                        break;
                    }
                case 455:
                case 456:
                case 501:
                case 505:
                    {
                        AlgorithmBaseMessage algorithmMessage = message as AlgorithmBaseMessage;
                        // Messages for ids with no handler list are dropped without being stored.
                        if (algorithmMessage == null || !subscribers.TryGetValue(algorithmMessage.RequestId, out var value))
                        {
                            break;
                        }

                        // Either branch leaves this message as the stored latest one for the id.
                        if (lastMessages.ContainsKey(algorithmMessage.RequestId))
                        {
                            lastMessages[algorithmMessage.RequestId] = algorithmMessage;
                        }
                        else
                        {
                            lastMessages.TryAdd(algorithmMessage.RequestId, algorithmMessage);
                        }

                        List<IMessageHandler> handlers;
                        // Handlers run on a copy taken under the lock, so a handler may call
                        // Subscribe or Unsubscribe during ProcessMessage without changing the list
                        // being iterated.
                        lock (subscribersLock)
                        {
                            handlers = new List<IMessageHandler>(value);
                        }

                        handlers.ForEach(delegate (IMessageHandler subscriber)
                        {
                            subscriber.ProcessMessage(algorithmMessage);
                        });
                        break;
                    }
            }
        }

        public void Reset()
        {
            // Clears all local state, the tracker included; no Unsubscribe is sent to the vendor.
            algorithmsByType.Clear();
            lastMessages.Clear();
            subscribers.Clear();
            algorithms.Clear();
            Tracker.Clear();
        }

        public List<AlgorithmInfo> GetAlgorithmsByType(AlgorithmType algorithmType)
        {
            // Returns a copy of the list that holds the shared AlgorithmInfo objects; an unknown
            // type gives an empty list, never null.
            if (algorithmsByType.TryGetValue(algorithmType, out var value))
            {
                return new List<AlgorithmInfo>(value);
            }

            return new List<AlgorithmInfo>();
        }

        public AlgorithmInfo GetAlgorithm(long algorithmId)
        {
            // Null for an id not announced by a 454 message or removed by Reset.
            if (!algorithms.TryGetValue(algorithmId, out var value))
            {
                return null;
            }

            return value;
        }

        // The names the algorithm panels (gainers/losers) use for the lookups and the subscription above.

        // The high/low list's names of the same.

    }
}
