namespace BuilderPanels
{
    partial class OrdersPanel
    {
        private Optimization.ScriptRunner runner;
    }
}
