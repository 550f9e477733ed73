namespace BuilderPanels
{
    partial class PerformancePanel
    {
        private Optimization.ScriptRunner runner;
    }
}
