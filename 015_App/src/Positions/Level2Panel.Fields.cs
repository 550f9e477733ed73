using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using OrderEntry;
using OrderEntry2;
using PositionInfo;
using QuickTable = App.Tables.QuickTable;
using BookView = Parties.AggregationMethod;
using DepthSide = Positions.DepthSource;
using ScrollBarAdapter = Core2.ScrollBarAdapter;
using MarketDepth2 = Charting3.SpreadBook;

namespace Positions
{
        /// <summary>
        /// The state of the depth table: its bid and ask tables, header, footer and order entry, the
        /// brushes of its rows and layers, and the book it shows.
        /// </summary>
        public partial class Level2Panel
        {
            private ThemeBrush askOrderBackBrush;
            private ThemeBrush askOrderForeBrush;
            private double askVolumeTotal;
            private QuickTable asksTable;
            private ThemeBrush bidOrderBackBrush;
            private ThemeBrush bidOrderForeBrush;
            private double bidVolumeTotal;
            private QuickTable bidsTable;
            private ThemeBrush blackBackBrush;
            private ThemeBrush blackForeBrush;
            private Level2Events bookFlags;
            private BookView bookView;
            private MarketDepth2 depthContainer;
            private DepthModel depthModel;
            private DepthMode displayMode;
            private Type[] dragAllowedTypes;
            private object expirationData;
            private double fixedVolume;
            private ThemeBrush focusedItemForeBrush;
            private FooterPanel footerPanel;
            private bool footerVisible;
            private string guid;
            private SolidBrush histogramForeBrush;
            private IInstrument instrument;
            private bool isBusy;
            private bool isRefreshPending;
            private bool isShortOrderMode;
            private DateTime lastAskTime;
            private DateTime lastBidTime;
            private double lastClickedPrice;
            private string lastQuoteSource;
            private long lastUpdateTicks;
            private Dictionary<DepthSide, ThemeBrush[]> layerBackBrushes;
            private Dictionary<DepthSide, ThemeBrush[]> layerForeBrushes;
            private List<string> marketMakerKeys;
            private ThemeBrush mostSaturatedAskBackBrush;
            private ThemeBrush mostSaturatedAskBackColor;
            private ThemeBrush mostSaturatedAskForeBrush;
            private ThemeBrush mostSaturatedAskForeColor;
            private ThemeBrush mostSaturatedBidBackBrush;
            private ThemeBrush mostSaturatedBidBackColor;
            private ThemeBrush mostSaturatedBidForeBrush;
            private ThemeBrush mostSaturatedBidForeColor;
            private bool needsRedraw;
            private ThemeBrush neutralBackBrush;
            private ThemeBrush newOrderBackColor;
            private ThemeBrush newOrderForeColor;
            private StandardMarketDepthOrderEntryPanel orderEntryPanel;
            private MarketDepthPanel parentPanel;
            private bool pendingUnspreadPrice;
            private List<double> priceLevels;
            private QuotePanel quotePanel;
            private ThemeBrush redBackBrush;
            private System.Threading.Timer refreshTimer;
            private SolidBrush rowBackBrush;
            private ScrollBarAdapter scrollBar;
            private bool scrollBarVisible;
            private int scrollMaximum;
            private bool showTimeHighlight;
            private SolidBrush sizeBarBrush;
            private bool subscribeToInstrument;
            private bool symbolPriceClickEnabled;
            private bool tableTitleVisible;
            private Panel tablesPanel;
            private bool timerBusy;
            private int timerTicks;
            private TopPanel topPanel;

            /// <summary>The depth table's order entry (the market-depth panel reads and drives it).</summary>
            public StandardMarketDepthOrderEntryPanel OrderEntryPanel { get { return orderEntryPanel; } }

            /// <summary>The header over the tables (account and symbol selectors).</summary>
            public TopPanel HeaderBar { get { return topPanel; } }

            /// <summary>The totals bar under the tables.</summary>
            public FooterPanel TotalPanel { get { return footerPanel; } }
        }
}
