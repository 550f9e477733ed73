using System;
using System.Threading;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using OrderEntry2;
using UIGPanelWithButtons = AdvancedControls.AdvancedPanel;
using FilterType = OrderEntry2.PeriodRangeMode;

namespace App.Panels
{
    partial class NewsPanel
    {
        // The controls InitializeComponent makes: the top strip with the feed label and the route combo, the
        // feed strip, and the date range selector.
        private AdvancedLabel labelFeed;
        private UIGPanelWithButtons panelTop;
        private AdvancedComboBox comboBoxRoute;
        private UIGPanelWithButtons feedPanel;
        private NewTradeSelector panel1;

        // The date filter the range selector last applied (all dates until then) and the search it started.
        private FilterType filterType;
        private DateTime filterStartDate;
        private DateTime filterEndDate;
        private CancellationTokenSource searchCancellation;

        /// <summary>A route chosen while the panel was not connected yet, applied when it connects.</summary>
        private int? pendingRouteId;
    }
}
