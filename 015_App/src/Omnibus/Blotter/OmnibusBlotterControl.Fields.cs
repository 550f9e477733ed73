using OmnibusPanels = App.Omnibus.Panels;

namespace Omnibus.Blotter
{
    partial class OmnibusBlotterControl
    {
        /// <summary>The blotter's own id (Guid), made once per instance.</summary>
        private string _guid;

        /// <summary>The application the blotter's panels work on (its account data gives the omnibus accounts).</summary>
        private Charting.AppContext __appLink;

        // The six panels the constructor embeds, one per tab, and the tab control that holds them.
        private OmnibusPanels.OmnibusPositionsPanel positionsPanel;
        private OmnibusPanels.OmnibusOrdersPanel ordersPanel;
        private OmnibusPanels.OmnibusFilledOrdersPanel filledOrdersPanel;
        private OmnibusPanels.OmnibusOrderBookPanel orderBookPanel;
        private OmnibusPanels.OmnibusAssetsPanel assetsPanel;
        private OmnibusPanels.OmnibusAssetBalancesPanel assetBalancesPanel;
        private BlotterTabs.BlotterTabControl tabControl;
    }
}
