using BacktestResultFile = BuilderPanels.BacktestResult;
using OptimizationTask = Optimization.FinanceOptimizer;
namespace Optimization
{
    public partial class WalkForwardTester
    {
        /// <summary>The best result of the last optimization epoch (OnEpochCompleted sets it; kept across periods).</summary>
        private BacktestResultFile optimizedResult;
    }
}
