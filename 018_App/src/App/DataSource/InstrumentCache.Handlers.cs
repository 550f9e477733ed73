using System;
using System.Collections.Generic;
using LorbeVik.Cache.Instruments;
using TradeHistory;

namespace App.DataSource
{
    /// <summary>
    /// The portfolio instruments panel's subscriptions, by instrument description: an instrument updated, an
    /// instrument registered or re-sent (old and new description, the same when the id stays), and instruments
    /// dropped from the cache (on Reset). Each handler's wrapper is kept so that it can be removed again.
    /// </summary>
    public partial class InstrumentCache
    {
        private readonly Dictionary<Delegate, Delegate> descriptionHandlers = new Dictionary<Delegate, Delegate>();

        /// <summary>Instruments dropped from the cache.</summary>
        public event Action<InstrumentDescription> InstrumentDeleted;

        /// <summary>The cache is still filling: the connection's data is not complete yet.</summary>
        public bool isPopulating() => !dataCache.IsReady;

        public void addInstrumentUpdatedEventHandler(Action<InstrumentDescription> handler)
        {
            InstrumentEventHandler wrapper = (sender, instr) => { if (instr != null) handler(instr.InstrumentDescription); };
            lock (descriptionHandlers) descriptionHandlers[handler] = wrapper;
            InstrumentUpdated += wrapper;
        }

        public void removeInstrumentUpdatedEventHandler(Action<InstrumentDescription> handler)
        {
            if (TakeWrapper(handler) is InstrumentEventHandler wrapper)
                InstrumentUpdated -= wrapper;
        }

        public void addInstrumentChangedEventHandler(Action<InstrumentDescription, InstrumentDescription> handler)
        {
            InstrumentsEventHandler wrapper = (sender, instruments) =>
            {
                if (instruments == null) return;
                foreach (var instr in instruments)
                    if (instr != null) handler(instr.InstrumentDescription, instr.InstrumentDescription);
            };
            lock (descriptionHandlers) descriptionHandlers[handler] = wrapper;
            InstrumentsBatchUpdated += wrapper;
        }

        public void removeInstrumentChangedEventHandler(Action<InstrumentDescription, InstrumentDescription> handler)
        {
            if (TakeWrapper(handler) is InstrumentsEventHandler wrapper)
                InstrumentsBatchUpdated -= wrapper;
        }

        private Delegate TakeWrapper(Delegate handler)
        {
            lock (descriptionHandlers)
            {
                if (handler == null || !descriptionHandlers.TryGetValue(handler, out var wrapper)) return null;
                descriptionHandlers.Remove(handler);
                return wrapper;
            }
        }

        private void RaiseInstrumentsDeleted(List<IInstrument> dropped)
        {
            var handler = InstrumentDeleted;
            if (handler == null) return;
            foreach (var instr in dropped)
                if (instr != null) handler(instr.InstrumentDescription);
        }
    }
}
