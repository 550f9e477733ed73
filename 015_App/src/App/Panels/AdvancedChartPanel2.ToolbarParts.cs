namespace App.Panels
{
    /// <summary>
    /// The tool bar parts jbInit (.2) sets up: the panel's kind (a chart panel), the chart's model kept for the views
    /// outside the chart, the accounts it offers, the container at the top that holds the tool strip (the panel's
    /// tool bar, not the base's popup menu of that name), whether the account lookup follows the number of accounts
    /// (on), the mouse trading controller of the other panel generation (no piece of this rendering makes it: null) and
    /// the quick-trade bar.
    /// </summary>
    partial class AdvancedChartPanel2
    {
        private enum PanelMode
        {
            Chart,
        }

        private PanelMode Mode { get; set; }

        private ChartViewModel _remoteModel;
        private AccountProvider accountService;

        private new ToolBarContainer toolBar;

        private bool showMarginPosition = true;

        private interface IMouseTradeController
        {
            bool showPopupMenu { set; }
        }

        private IMouseTradeController mouseTradeController;
    }
}
