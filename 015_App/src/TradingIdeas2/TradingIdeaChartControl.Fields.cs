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
        private TradingIdeaInfo signal;
        private ChartPanel chart;
        private OrderEntry2.ButtonPanel toolbar;
        private Controls2.ContainerPanel chartContainer;
        private AccountLookup.AccountLookup2 UserLookup;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox ComboPeriod;
    }
}
