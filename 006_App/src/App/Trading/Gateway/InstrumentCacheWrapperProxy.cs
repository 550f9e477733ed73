using System.Collections.Generic;
using LorbeVik.Cache.Instruments;

namespace App.Trading.Gateway
{
    /// <summary>
    /// What the servers answered to the quote subscriptions, by instrument, shared by all the
    /// per-server processors: whether the server sends the instrument's snapshot (null when it did
    /// not say).
    /// </summary>
    internal sealed class InstrumentCacheWrapperProxy
    {
        private static readonly InstrumentCacheWrapperProxy instance = new InstrumentCacheWrapperProxy();

        private readonly SubscriptionAnswers answers = new SubscriptionAnswers();

        public static InstrumentCacheWrapperProxy GetInstance()
        {
            return instance;
        }

        public SubscriptionAnswers TheObject
        {
            get { return this.answers; }
        }

        internal sealed class SubscriptionAnswers
        {
            private readonly Dictionary<InstrumentDescription, bool?> snapshots = new Dictionary<InstrumentDescription, bool?>();

            public void ProcessSubscribeResponce(InstrumentDescription instrument, bool? snapshot)
            {
                if (instrument == null)
                {
                    return;
                }
                lock (this.snapshots)
                {
                    this.snapshots[instrument] = snapshot;
                }
            }

            public bool? GetSnapshot(InstrumentDescription instrument)
            {
                lock (this.snapshots)
                {
                    bool? snapshot;
                    return this.snapshots.TryGetValue(instrument, out snapshot) ? snapshot : null;
                }
            }
        }
    }
}
