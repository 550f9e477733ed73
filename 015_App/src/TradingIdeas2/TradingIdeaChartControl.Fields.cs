using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.cash;
using TradingIdeaInfo = global::TradingIdeas.TradingSignal;

namespace TradingIdeas2
{
    partial class TradingIdeaChartControl
    {
        private String guid;
        private Charting.AppContext app;
        private TradingIdeaInfo signal;
        private ChartPanel chart;
        private Positions.ButtonPanel toolbar;
        private Panel chartContainer;
        private AccountLookup.AccountLookup2 UserLookup;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox ComboPeriod;

        /// <summary>The account picked in the chart's account lookup (the card's order entry follows it).</summary>
        public event Action<com.TalnoNor.Trading.cache.Account> AccountSelected;
    }
}
