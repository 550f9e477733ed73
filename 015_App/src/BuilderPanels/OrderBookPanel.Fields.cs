namespace BuilderPanels
{
    partial class OrderBookPanel
    {
        private IPerformItems currentPerformItems;
        private System.Windows.Forms.ToolStripMenuItem clearMI;
        /// <summary>How the panel's view follows the font size (by the font: its rows scale with it).</summary>
        private App.Panels.ApplicationPanelBase.PanelViewMode fontScaleMode;
    }
}
