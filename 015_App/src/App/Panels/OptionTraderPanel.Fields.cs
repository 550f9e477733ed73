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
    partial class OptionTraderPanel
    {
        private bool optionInfoVisible;
        private OptionTrader optionTrader;
        private BorderedPanel panelInfo;
        private OptionTraderInfoControl infoControl;
        private BorderedPanel panelOption;
        private BorderedPanel panelOrder;
        private OptionChainTable chainTable;
        private OptionTraderAnalyzerControl analyzerControl;
        private VolatilitySmilePanel volatilitySmilePanel;
        private AdvancedTabStrip tabStripOption;
        private AdvancedTabStrip tabStripOrder;
        private BorderedPanel panelBottom;
        private AdvancedSplitter advancedSplitter1;
    }
}
