// Plain stand-in for the exchange's Bovespa feed: the shared store of the index data (due date, Selic,
// rolling points, update period, the loaded flag and the four index levels) that the Ibov script reads
// through 018 BovespaIndicator/BovespaIndicatorDataCache.cs. The exchange's data file that fills it
// can't be had here and neither the server protocol nor its stand-in carries it, so this store is
// never loaded: it holds the values set through it, its loaded flag stays false, its levels 0, and
// its update events are never raised. Only the members the wrapper calls.
using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.util;

namespace aj.aza.auob
{
    /// <summary>A reader of the Bovespa store, registered with it while it reads.</summary>
    public interface cra
    {
    }

    /// <summary>The Bovespa data store: the user's inputs and the levels computed from the exchange data.</summary>
    public class cqu
    {
        private readonly List<cra> listeners = new List<cra>();

        /// <summary>Due date of the index future, in the user's time.</summary>
        public DateTime axni;
        /// <summary>Selic rate.</summary>
        public double axnk;
        /// <summary>Rolling points.</summary>
        public double axnq;
        /// <summary>How often the exchange data is renewed, in hours (period 60); one hour until set.</summary>
        public PeriodDesc axmz = new PeriodDesc(1, 60);
        /// <summary>Whether the exchange data is loaded.</summary>
        public bool axmy;
        /// <summary>IBOV on-line.</summary>
        public double axnm;
        /// <summary>Fair WINFUT level.</summary>
        public double axns;
        /// <summary>Level by the Selic.</summary>
        public double axnb;
        /// <summary>Level by the rolling points.</summary>
        public double axne;

        /// <summary>The exchange data was loaded.</summary>
        public event Action axnu;
        /// <summary>The exchange data was renewed.</summary>
        public event Action axnv;

        public void aogj(cra listener)
        {
            lock (listeners)
                listeners.Add(listener);
        }

        public void aogk(cra listener)
        {
            lock (listeners)
                listeners.Remove(listener);
        }
    }

    /// <summary>Holder of the program's shared Bovespa store.</summary>
    public static class uer
    {
        public static readonly cqu aush = new cqu();
    }
}
