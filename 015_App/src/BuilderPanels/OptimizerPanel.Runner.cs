using OptimizerCharts;

namespace BuilderPanels
{
    partial class OptimizerPanel
    {
        private Optimization.ScriptRunner runner;
        private OptimizationChartType chartType;
    }
}
