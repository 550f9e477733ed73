using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using OrderEntry2;
using com.TalnoNor.Trading.Alerts;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using OptionTrading;
using RssManagement;
using AccountLookup;
using ChartMenus;
using Controls2;
using Instruments2;
using Resources;
using Screens;
using Charting;
using PricingLibrary;

namespace App.Panels
{
    using OptionTrader = PricingLibrary.OptionTrader;
    partial class OptionTraderPanel
    {
        private bool optionInfoVisible;
        private OptionTrader optionTrader;
        private AdvancedControls.AdvancedPanel panelInfo;
        private OptionTraderInfoControl infoControl;
        private AdvancedControls.AdvancedPanel panelOption;
        private AdvancedControls.AdvancedPanel panelOrder;
        private OptionChainTable chainTable;
        private OptionTraderAnalyzerControl analyzerControl;
        private VolatilitySmilePanel volatilitySmilePanel;
        private AdvancedTabStrip tabStripOption;
        private AdvancedTabStrip tabStripOrder;
        private AdvancedControls.AdvancedPanel panelBottom;
        private AdvancedSplitter advancedSplitter1;
        private TopPanel topPanel;
        private OptionPositionsPanel positionsPanel;
        private OptionOrdersPanel ordersPanel;
        private TestOnPaperPanel testOnPaperPanel;
        private AdvancedTabItem analyzerTab;
        private AdvancedTabItem volatilityTab;
        private AdvancedTabItem chainTab;
        private AdvancedTabItem positionsTab;
        private AdvancedTabItem ordersTab;
        private AdvancedTabItem testOnPaperTab;
        private InstrDateSettings instrDateSettings;
        private LorbeVik.Cache.Instruments.InstrumentDescription instrumentDescription;

        /// <summary>
        /// The tabs of the option area (chain, analyzer, volatility smile) and of the order area
        /// (positions, orders, test on paper); each tab item carries its value in Tag.
        /// </summary>
        private enum OptionTab
        {
            Chain,
            VolatilityAnalyzerTab,
            VolatilityTab,
            Positions,
            Orders,
            TestOnPaper
        }
    }
}
