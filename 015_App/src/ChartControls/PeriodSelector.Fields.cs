using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace ChartControls
{
    public partial class PeriodSelector
    {
        // The selector's controls (InitializeComponent makes them), its id, and its components.
        private AdvancedCheckBox allCheckBox;
        private Panel variantsPanel;
        private readonly string guid;
        private System.ComponentModel.IContainer components = null;
    }
}
