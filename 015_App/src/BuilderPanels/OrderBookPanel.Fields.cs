namespace BuilderPanels
{
    partial class OrderBookPanel
    {
        private IPerformItems currentPerformItems;
        private System.Windows.Forms.ToolStripMenuItem clearMI;
    }
}
