using System.Windows.Forms;
using Orders2;
using Session;
using Globals;
using IOrderEntry;
using Algorithms;
using Selectors;
using SelectorModels;
using Grid;
using Menus;
using MarketConsensus;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons.cache.Algorithm;

namespace AccountDetails
{
    using MarketConsensusAlgorithm = Algorithms.AlgorithmInfo;
    using MarketConsensusMessage = App.Alerts.AlgorithmMarketConsensusMessage;
    using GridControl = QuickTableControls.QuickTable;
    using PanelContextMenu = System.Windows.Forms.ContextMenuStrip;

    /// <summary>
    /// The consensus panel's parts (made in its constructor and CreateMenuItems; the Symbol Info item
    /// is the panel base's) and its state: the algorithm chosen in the filter strip, which of the two
    /// tables (top long, top short) had the selection last and its instrument, and the newest
    /// consensus message waiting to be drawn.
    /// </summary>
    public partial class MarketConsensusPanel
    {
        private Panel FilterPanel;
        private TemplateSelector<MarketConsensusAlgorithm> InstrumentFilterTable;
        private Panel TablesPanel;
        private MarketConsensusItemRenderer LongBarChart;
        private MarketConsensusItemRenderer ShortBarChart;
        private GridControl LongTable;
        private GridControl ShortTable;
        private PanelContextMenu LongContextMenu;
        private PanelContextMenu ShortContextMenu;
        private ToolStripMenuItem NewOrderMenuItem;
        private ToolStripMenuItem AdvancedChartMenuItem;

        private MarketConsensusAlgorithm selectedInstrument;
        private bool isLongSelected;
        private Trading.Orders.IInstrument lastSelectedInstrument;

        private MarketConsensusMessage pendingMessage;
        private bool hasPendingMessage;
    }
}
