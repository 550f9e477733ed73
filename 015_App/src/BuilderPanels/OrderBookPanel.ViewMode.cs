namespace BuilderPanels
{
    partial class OrderBookPanel
    {
        /// <summary>How the panel's view follows the font size (by the font: its rows scale with it).</summary>
        private App.Panels.ApplicationPanelBase.PanelViewMode fontScaleMode;
    }
}
