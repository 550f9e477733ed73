using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace App.Panels
{
    /// <summary>
    /// The chart panel's state. Its pieces name the chart differently (ichartVM where jbInit creates it, chart,
    /// chartControl, _chart, advancedChart, graphPanelControl elsewhere): one chart, held in ichartVM.
    /// </summary>
    partial class AdvancedChartPanel2
    {
        /// <summary>The toolbar buttons a panel may leave out (ForbiddenButtons), in the order jbInit creates them.</summary>
        public enum AdvancedChartToolbarButtonsType
        {
            Lookup,
            AccountLookup,
            Overlay,
            indicator,
            TFS,
            range,
            lastDateSelector,
            drawing,
            tools,
            AnalyseTools,
            objectManager,
            templateList,
            mouseTrade,
            oe,
        }

        private AdvancedChart ichartVM;

        internal AdvancedChart chartControl { get { return ichartVM; } set { ichartVM = value; } }

        /// <summary>The panel's chart, as the object manager, the back-tester panel and the client API reach it.</summary>
        public AdvancedChart Chart { get { return ichartVM; } }
        /// <summary>The chart's model (its settings: instrument, selection, the actions it allows), as the panel settings screen reads it.</summary>
        public global::Charting.ChartSettings ChartSettings { get { return ichartVM?.ViewSettings; } }

        internal static Color[] SmileLineColors;

        /// <summary>A symbol that arrived while the chart was initializing; applied once it is ready.</summary>
        private LorbeVik.Cache.Instruments.InstrumentDescription _wastakenInstrumentId;
        /// <summary>The parked symbol under the other pieces' names (read from the saved settings, or arrived while the symbol
        /// lookup was busy).</summary>
        private LorbeVik.Cache.Instruments.InstrumentDescription pendingInstrumentDescription { get { return _wastakenInstrumentId; } set { _wastakenInstrumentId = value; } }

        /// <summary>The account login read from the saved settings, applied once the account lookup is filled.</summary>
        private string pendingAccountLogin;
        private string _pendingAccountLogin { get { return pendingAccountLogin; } set { pendingAccountLogin = value; } }

        private int splitterPosition;
        private Size minimumChartSize;
        /// <summary>The smallest size at which the chart is shown (the layout piece's name).</summary>
        private Size minChartSize { get { return minimumChartSize; } set { minimumChartSize = value; } }
        private bool chartVisible;
        private bool autoLoadSymbols;
        private bool toolBarEnabled;
        private bool refreshEnabled;
        private bool analyseToolsVisible;
        private System.Xml.XmlElement panelXmlSettings;
        private System.Xml.XmlElement secondaryXmlSettings;
        /// <summary>The all-price and time-and-sales panels' settings read from the saved layout before those panels
        /// exist (applied when they are made), under both pieces' names; and the settings handed to them as a whole.</summary>
        private System.Xml.XmlElement pendingAllPriceSettings;
        private System.Xml.XmlElement pendingTimeSalesSettings;
        private System.Xml.XmlElement allPricePendingSettings { get { return pendingAllPriceSettings; } set { pendingAllPriceSettings = value; } }
        private System.Xml.XmlElement timeSalesPendingSettings { get { return pendingTimeSalesSettings; } set { pendingTimeSalesSettings = value; } }
        private System.Xml.XmlElement allPriceXmlSettings;
        private System.Xml.XmlElement timeSalesXmlSettings;

        /// <summary>The tool strip over the chart (the symbol and account lookups, the style and tool buttons).</summary>
        private global::Positions.ButtonPanel toolStrip;
        /// <summary>
        /// The panel's tool strips and toolbar under the back tester's names (it aligns the strips
        /// left and pads the toolbar): the panel has one strip, so the main and the extra strip
        /// are the same; the toolbar is the base's.
        /// </summary>
        protected global::Positions.ButtonPanel MainToolStrip => toolStrip;
        protected Control ToolbarPanel => toolBar;
        private Panel panel1;
        /// <summary>The panel that fills the chart's part (jbInit makes it as mainChartPanelFiller, on top in panel1); the layout piece puts the tool strip container with the chart in it.</summary>
        private Panel panel { get { return mainChartPanelFiller; } set { mainChartPanelFiller = value; } }
        /// <summary>Set while populate() refills the combo boxes (marks the changes as made by code; no piece reads it yet).</summary>
        private bool m_populatingComboBoxs;
        private Panel mainChartPanelFiller;
        private ToolStripContainer customToolStripContainer1;

        private global::OrderEntry.NewStyleOrderEntryPanel _orderEntry;
        private global::OrderEntry.NewStyleOrderEntryPanel _orderEntryPanel { get { return _orderEntry; } set { _orderEntry = value; } }
        private AdvancedOrderEntryPanel orderEntryForm;
        private AllPricePanel allPricePanel;
        private global::Positions.TimeSalesPanel timeSalesPanel;
        private global::Controls2.AdvancedSplitter allPriceSplitter;
        private global::Controls2.AdvancedSplitter timeSalesSplitter;
        private global::OrderEntry2.DrawingToolbar chartToolBar;
        /// <summary>The drawing tools' strip (.3 builds it as chartToolBar) under the other pieces' names: the settings piece saves
        /// and moves its dock side, the layout piece lays it out, ToolBarPanel hands it out.</summary>
        private global::OrderEntry2.DrawingToolbar _toolsToolStrip { get { return chartToolBar; } set { chartToolBar = value; } }
        private global::OrderEntry2.TimeFrameSelector styleControl;
        private AnalyseToolsMenu toolboxPanel;
        private global::AccountLookup.AdvancedSymbolLookup symbolLookup;
        private global::AccountLookup.AccountLookup2 accountLookup;
        private NumericInput editFastOrderBarPanel;

        private AdvancedComboBox drawingStyleCombobox;
        private AdvancedComboBox styleTypeCombobox;

        private AdvancedButton lastDateSelector;
        private AdvancedButton analyseToolsButton;
        private AdvancedButton mouseTradeButton;
        private AdvancedButton oeButton;
        private AdvancedButton addIndicatorButton;
        private AdvancedButton objectManagerButton;
        private AdvancedButton overlayButton;
        private AdvancedButton templateListButton;
        private AdvancedButton toolsButton;
        /// <summary>
        /// The tool strip's buttons (.2 makes them) under the names the theme and texts piece (.4) gives them: the same
        /// tooltip keys tell which is which (mouse trading, add indicator, overlay, order entry, drawing tools, analysis
        /// tools, object manager, template list; the date button's two drop-down items carry their keys in Tag); the order
        /// entry's toggle is its button; the button that shows whether mouse trading is on (RefreshCursorState) is the
        /// mouse trading button.
        /// </summary>
        private AdvancedButton TradingOnBtnCP { get { return mouseTradeButton; } }
        private AdvancedButton newBtnCP { get { return addIndicatorButton; } }
        private AdvancedButton toolBtnCP { get { return overlayButton; } }
        private AdvancedButton _orderEntryBtn { get { return oeButton; } }
        private AdvancedButton _drawingBtn { get { return toolsButton; } }
        private AdvancedButton _analyticsBtn { get { return analyseToolsButton; } }
        private AdvancedButton _objectManagerBtn { get { return objectManagerButton; } }
        private AdvancedButton _templateBtn { get { return templateListButton; } }
        private AdvancedButton dateCBCP { get { return lastDateSelector; } }
        private AdvancedButton btnTimeSales;
        private AdvancedButton btnAllPrice;
        private AdvancedComboBox _rangeCombo { get { return styleTypeCombobox; } }
        private AdvancedComboBox _timeframeComboBox;
        private AdvancedComboBox periodComboBox;
        /// <summary>The drawing style combo (.2 makes it) under the name the model's changes fill it by (.8).</summary>
        private AdvancedComboBox drawingTypeComboBox => drawingStyleCombobox;

        /// <summary>The container .3 builds around the chart (the chart in its content panel, the drawing strip docked at a
        /// side) under the other pieces' names: the settings piece re-docks the strip in it, the quantity bar and the inline
        /// quantity editor go into its content panel.</summary>
        private ToolStripContainer _toolStripContainer { get { return customToolStripContainer1; } set { customToolStripContainer1 = value; } }

        /// <summary>
        /// The tool bar's symbol and account lookups (.2 makes them) under the other pieces' names: the
        /// teardown, theme and texts piece and the account/symbol linking code (.4, .UI) reach them so.
        /// </summary>
        private global::AccountLookup.AdvancedSymbolLookup _instrLookup { get { return symbolLookup; } set { symbolLookup = value; } }
        private global::AccountLookup.AccountLookup2 _accountSelector { get { return accountLookup; } set { accountLookup = value; } }

        /// <summary>What PopulateWaitFinish was handed: run once, after the chart has been populated.</summary>
        private System.Action populateCallback;
        /// <summary>
        /// The tool strip (jbInit's toolStrip) and the container at the top that holds it (toolBar), under the
        /// names the layout pieces use; the side panels (all prices, time and sales) dock in the panel that holds
        /// the chart (panel1).
        /// </summary>
        private Panel pnlToolbar => toolStrip;
        /// <summary>The drawing tools' strip, which the tool strip's drawing button shows and hides (IsRefreshEnabled).</summary>
        private Control refreshPanel => chartToolBar;
        private Panel sidePanelHost => panel1;
        private Panel toolStripPanel => toolStrip;
        private Panel toolBarContainer => toolBar;
    }
}
