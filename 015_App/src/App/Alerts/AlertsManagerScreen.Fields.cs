namespace App.Alerts
{
    public partial class AlertsManagerScreen
    {
        /// <summary>The alerts table (InitializeComponent makes it).</summary>
        private QuickTableControls.QuickTable quickTable;

        /// <summary>The bar under the table holding the add-alert button (InitializeComponent makes it).</summary>
        private AdvancedControls.AdvancedPanel bottomPanel;
    }
}
