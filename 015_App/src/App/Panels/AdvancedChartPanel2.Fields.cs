using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace App.Panels
{
    /// <summary>
    /// The chart panel's state; its chart is chartControl.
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

        internal global::Charting.AdvancedChartControl chartControl;

        /// <summary>The panel's chart, as the object manager, the back-tester panel and the client API reach it.</summary>
        public global::Charting.AdvancedChartControl Chart { get { return chartControl; } }
        /// <summary>The chart's model (its settings: instrument, selection, the actions it allows), as the panel settings screen reads it.</summary>
        public global::Charting.ChartSettings ChartSettings { get { return chartControl?.ViewSettings; } }

        internal static Color[] SmileLineColors;

        /// <summary>A symbol that arrived while the chart was initializing; applied once it is ready.</summary>
        private LorbeVik.Cache.Instruments.InstrumentDescription _wastakenInstrumentId;

        /// <summary>The account login read from the saved settings, applied once the account lookup is filled.</summary>
        private string pendingAccountLogin;
        private string _pendingAccountLogin { get { return pendingAccountLogin; } set { pendingAccountLogin = value; } }

        private int splitterPosition;
        private Size minimumChartSize;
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
        /// <summary>Set while populate() refills the combo boxes (marks the changes as made by code; no piece reads it yet).</summary>
        private bool m_populatingComboBoxs;
        private Panel mainChartPanelFiller;
        private ToolStripContainer customToolStripContainer1;

        private global::OrderEntry.NewStyleOrderEntryPanel _orderEntry;
        private AdvancedOrderEntryPanel orderEntryForm;
        private AllPricePanel allPricePanel;
        private global::Positions.TimeSalesPanel timeSalesPanel;
        private global::Controls2.AdvancedSplitter allPriceSplitter;
        private global::Controls2.AdvancedSplitter timeSalesSplitter;
        private global::OrderEntry2.DrawingToolbar chartToolBar;
        private global::OrderEntry2.TimeFrameSelector styleControl;
        private AnalyseToolsMenu toolboxPanel;
        private global::AccountLookup.AdvancedSymbolLookup symbolLookup;
        private global::AccountLookup.AccountLookup2 accountLookup;
        private AdvancedControls.NumericControl editFastOrderBarPanel;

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
        private AdvancedButton btnTimeSales;
        private AdvancedButton btnAllPrice;
        private AdvancedComboBox _timeframeComboBox;

        /// <summary>What PopulateWaitFinish was handed: run once, after the chart has been populated.</summary>
        private System.Action populateCallback;
        /// <summary>
        /// The tool strip (jbInit's toolStrip) and the container at the top that holds it (toolBar), under the
        /// names the layout pieces use; the side panels (all prices, time and sales) dock in the panel that holds
        /// the chart (panel1).
        /// </summary>
        private Panel pnlToolbar => toolStrip;
        /// <summary>The panel of the tool strip container that holds the drawing tools' strip, which the tool strip's drawing
        /// button shows and hides (IsRefreshEnabled).</summary>
        private Control refreshPanel => chartToolBar?.Parent;
        private Panel toolStripPanel => toolStrip;
        private Panel toolBarContainer => toolBar;
    }
}
