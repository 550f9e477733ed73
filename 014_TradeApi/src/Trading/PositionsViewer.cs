/*
 * Lists a script's active and closed positions and turns its open-orders cache's position-added
 * and position-removed notifications into OnOpen and OnClose events. Each event registers one
 * handler with the cache, on its first subscription, and gathers every subscriber in a multicast
 * delegate. Each cache notification is wrapped in a new Position and either invoked directly or
 * handed to the script's PushEvent, depending on SingleThreadEvents. Dispose detaches both cache
 * handlers and clears the script reference. After that, Count returns 0, GetPositions returns an
 * empty list and the handlers deliver nothing.
 */
using System;
using System.Collections.Generic;
using Runtime.Script;
using IPositionBase = OrderTypes.Position2;
using PositionsHolder = TradeHistory.DataCache2;

namespace TradeApi.Trading
{
    /// <summary>
    /// Allows to get information about current positions and
    /// allows to subscribe and unsubscribe on positions events.
    /// </summary>
    public sealed partial class PositionsViewer : IDisposable
    {
        private CSharpScript _script;
        private Action<Position> addPosition;
        private Action<Position> removePosition;

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        internal PositionsViewer(CSharpScript script)
        {
            _script = script;
        }

        /// <summary>
        /// Gets count of all positions.
        /// </summary>
        public int Count
        {
            get
            {
                // The field is read once into a local, so the null check and the cache access use
                // the same reference even if Dispose clears the field in between.
                var script = _script;
                if (script == null)
                    return 0;
                return script.ScriptCache.DataCache.OpenOrdersCache.PositionCount;
            }
        }

        /// <summary>
        /// Gets all current active and completed positions.
        /// </summary>
        public List<Position> GetPositions()
        {
            // A null predicate keeps every position.
            return GetPositions(null);
        }

        /// <summary>
        /// Gets all current active and completed positions specified by predicate.
        /// </summary>
        public List<Position> GetPositions(Predicate<Position> predicate)
        {
            var script = _script;
            if (script == null)
                return new List<Position>();
            var collection = script.ScriptCache.DataCache.OpenOrdersCache.ActivePositions;
            var result = new List<Position>();
            foreach (IPositionBase item in collection)
            {
                // Each call builds fresh Position wrappers, and the predicate is tested on the
                // wrapper, not on the cached item.
                var pos = new Position(item, script);
                if (predicate == null || predicate(pos))
                    result.Add(pos);
            }
            var collection2 = script.ScriptCache.DataCache.OpenOrdersCache.ClosedPositions;
            var result2 = new List<Position>();
            foreach (IPositionBase item in collection2)
            {
                var pos = new Position(item, script);
                if (predicate == null || predicate(pos))
                    result2.Add(pos);
            }
            // Active positions come first, then closed ones. For example, 2 active and 3 closed
            // positions give a list of 5 with the active ones at indices 0 and 1.
            result.AddRange(result2);
            return result;
        }

        /// <summary>
        /// Occurs when position has been opened.
        /// </summary>
        public event Action<Position> OnOpen
        {
            add
            {
                // The cache handler is registered only on the first subscription while a script is
                // set. Later subscribers only join addPosition, so one cache notification is never
                // delivered twice.
                if (OnAddFunc == null && _script != null)
                {
                    OnAddFunc = OnAddPosition;
                    _script.ScriptCache.DataCache.OpenOrdersCache.AddPositionAddedHandler(OnAddFunc);
                }
                addPosition += value;
            }
            remove
            {
                // Removing the last subscriber leaves the cache handler registered. It then finds
                // addPosition null and does nothing.
                if (addPosition != null)
                    addPosition -= value;
            }
        }

        /// <summary>
        /// Occurs when position has been closed.
        /// </summary>
        public event Action<Position> OnClose
        {
            add
            {
                if (OnRemoveFunc == null && _script != null)
                {
                    OnRemoveFunc = OnRemovePosition;
                    _script.ScriptCache.DataCache.OpenOrdersCache.AddPositionRemovedHandler(OnRemoveFunc);
                }
                removePosition += value;
            }
            remove
            {
                if (removePosition != null)
                    removePosition -= value;
            }
        }

        void OnAddPosition(PositionsHolder sender, IPositionBase position)
        {
            try
            {
                // Notifications are dropped when nobody subscribed, after Dispose, or while the
                // script disallows event handling.
                if (addPosition != null && _script != null && _script.AllowEventsHandling)
                {
                    var pos = new Position(position, _script);
                    // In single-thread mode subscribers run at once on the thread that raised the
                    // cache notification. Otherwise the delegate and wrapper are passed to
                    // PushEvent.
                    if (_script.SingleThreadEvents)
                        addPosition(pos);
                    else
                        _script.PushEvent(addPosition, pos);
                }
            }
            catch (Exception exc)
            {
                // Exceptions are reported through the indicator instead of propagating into the
                // cache. Each link is checked first so the catch block cannot throw itself.
                if (_script != null && _script.ScriptCache != null && _script.ScriptCache.Indicator != null)
                    _script.ScriptCache.Indicator.ReportMessage(exc, false);
            }
        }

        void OnRemovePosition(PositionsHolder sender, IPositionBase position)
        {
            try
            {
                if (removePosition != null && _script != null && _script.AllowEventsHandling)
                {
                    var pos = new Position(position, _script);
                    if (_script.SingleThreadEvents)
                        removePosition(pos);
                    else
                        _script.PushEvent(removePosition, pos);
                }
            }
            catch (Exception exc)
            {
                if (_script != null && _script.ScriptCache != null && _script.ScriptCache.Indicator != null)
                    _script.ScriptCache.Indicator.ReportMessage(exc, false);
            }
        }

        /// <summary>
        /// Being an explicit implementation, this is reachable only through an IDisposable
        /// reference. A second call finds _script null and does nothing.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (_script != null)
            {
                if (OnAddFunc != null)
                {
                    if (_script.ScriptCache != null)
                        _script.ScriptCache.DataCache?.OpenOrdersCache.RemovePositionAddedHandler(OnAddFunc);
                    OnAddFunc = null;
                }
                if (OnRemoveFunc != null)
                {
                    if (_script.ScriptCache != null)
                        _script.ScriptCache.DataCache?.OpenOrdersCache.RemovePositionRemovedHandler(OnRemoveFunc);
                    OnRemoveFunc = null;
                }
                // Clearing the script makes every later read return empty results and later
                // subscriptions register nothing with the cache.
                _script = null;
            }
        }
    }
}
