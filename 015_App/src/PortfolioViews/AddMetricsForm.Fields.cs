using System.Collections.Generic;
using System.Windows.Forms;
using com.TalnoNor.Trading.commons.cache.PortfolioManagement;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace PortfolioViews
{
    /// <summary>
    /// The fields of AddMetricsForm: the metrics offered for selection, the cards under the mouse and the
    /// controls its InitializeComponent creates.
    /// </summary>
    partial class AddMetricsForm
    {
        private List<PortfolioMetrics> availableMetrics;
        private List<MetricCard> hoveredCards;
        private AdvancedControls.AdvancedScrollablePanel scrollablePanel;
        private FlowLayoutPanel cardsPanel;
        private AdvancedButton addButton;
        private Panel bottomPanel;
        private System.ComponentModel.IContainer components;
    }
}
