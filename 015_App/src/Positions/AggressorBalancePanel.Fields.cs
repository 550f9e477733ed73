using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace Positions
{
    /// <summary>
    /// The controls and state of the aggressor balance panel (names as its code calls them): the four tables
    /// and their tab strip and tabs, the trade selector, symbol lookup and header labels, the split containers
    /// and panels of the layout, the instrument, session and time range, the series shown per key, the quotes
    /// waiting to be processed, and the panel's switches and counters.
    /// </summary>
    public partial class AggressorBalancePanel
    {
        /// <summary>Which trades the balance counts, by the trade's aggressor flag (stored as the combo's int).</summary>
        public enum IncludedTradesType
        {
            All = 0,
            Standard = 1,
            Auction = 2,
            CrossTrade = 3,
            Rlp = 4,
            StandardAuction = 5,
            StandardCrossTrade = 6,
            AuctionCrossTrade = 7,
        }

        private QuickTableControls.QuickTable keg;
        private QuickTableControls.QuickTable keh;
        private QuickTableControls.QuickTable kei;
        private QuickTableControls.QuickTable kej;
        private TableLayoutPanel kel;
        private AdvancedLabel kem;
        private AdvancedLabel ken;
        private AdvancedLabel keo;
        private AdvancedLabel kep;
        private AdvancedTabStrip keq;
        private AdvancedTabItem ker;
        private AdvancedTabItem kes;
        private AdvancedTabItem ket;
        private AdvancedTabItem keu;
        private OrderEntry2.NewTradeSelector kev;
        private AccountLookup.AdvancedSymbolLookup kew;
        private Panel kez;
        private Panel kfa;
        private Panel kfb;
        private Panel kfc;
        private Panel kfd;
        private SplitContainer kfe;
        private SplitContainer kff;
        private SplitContainer kfg;
        private OrderEntry2.CollapsiblePanel kfh;
        private OrderEntry2.CollapsiblePanel kfi;
        private OrderEntry2.CollapsiblePanel kfj;
        private com.TalnoNor.Trading.cache.Session kfk;
        // The per-broker buyer/seller volumes of the selected instrument and their session history.
        private OrderTypes.InstrumentStatistics kfq;
        // The thread that loads the session's trade history, the heights of the two collapsible blocks
        // before they were collapsed (restored when expanded), and the description of an instrument still
        // to be looked up.
        private System.Threading.Thread kfm;
        private int kfu;
        private int kfv;
        private LorbeVik.Cache.Instruments.InstrumentDescription kga;
        // The loading layer shown over the panel while the history loads (the history panels' WaitingController).
        private WaitingController kek;
        private Bitmap kfl;
        private DateTime kfn;
        private DateTime kfo;
        private Trading.Orders.IInstrument kfr;
        private IncludedTradesType kfs;
        private ConcurrentDictionary<string, com.TalnoNor.Trading.Charts.ColorAndHistoryPair> kft;
        // The evolution chart (the brokers' balance lines) and the pool of the brokers' colours.
        private AggressorBalanceChart kex;
        private BrokerColorPool kfp;
        private bool kfw;
        private bool kfx;
        private bool kfy;
        private bool kfz;
        private int kgb;
        private int kgc;
        private int kgd;
        private int kge;
        private int kgf;
        private bool kgg;
        private bool kgh;
        private bool kgi;
        private bool kgj;
        private SolidBrush kgk;
        private ConcurrentQueue<com.TalnoNor.Trading.message.QuoteMessage> kgl;
        private bool kgm;
    }
}
