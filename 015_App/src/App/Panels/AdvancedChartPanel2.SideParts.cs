namespace App.Panels
{
    /// <summary>
    /// Parts of the other chart panel generation the UI piece names and no piece of this rendering makes: the side
    /// panel (refreshed with the items, given the settings) and the items view: null, so the piece skips them.
    /// </summary>
    partial class AdvancedChartPanel2
    {
        private interface IChartSidePanel
        {
            void UpdateItemsAsync();

            void ApplySettings();
        }

        private interface IChartItemsView
        {
            void UpdateItemsAsync();
        }

        private IChartSidePanel _sidePanel;
        private IChartItemsView _itemsView;
    }
}
