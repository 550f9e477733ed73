namespace BuilderPanels
{
    partial class OrderBookPanel
    {
        private Indicators.IScriptRuntime currentPerformItems;
        private System.Windows.Forms.ToolStripMenuItem clearMI;
    }
}
