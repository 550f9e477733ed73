using System.ComponentModel;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace PortfolioViews
{
    /// <summary>
    /// The fields of MetricCardControl: its model, its hover state and the controls its InitializeComponent
    /// creates.
    /// </summary>
    partial class MetricCardControl
    {
        private IContainer components;
        private MetricCardModel model;
        private bool hovered;
        private AdvancedControls.AdvancedPanel backgroundPanel;
        private Panel headerPanel;
        private AdvancedLabel nameLabel;
        private AdvancedLabel valueLabel;
        private AdvancedButton removeButton;
    }
}
