namespace BuilderPanels
{
    partial class OrdersPanel
    {
        private IAccountPerformItems currentPerformItems;
        private Optimization.ScriptRunner runner;
    }
}
