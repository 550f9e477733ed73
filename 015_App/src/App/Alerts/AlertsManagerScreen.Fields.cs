namespace App.Alerts
{
    public partial class AlertsManagerScreen
    {
        /// <summary>The alerts table (InitializeComponent makes it).</summary>
        private QuickTableControls.QuickTable quickTable;
    }
}
