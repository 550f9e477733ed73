namespace BuilderPanels
{
    public partial class OptimizationRow
    {
        /// <summary>The stored back-test result the row shows (one pass of the optimizer or one walk-forward step).</summary>
        private BacktestResult result;

        /// <summary>The row's result as the run's performance items (what the panels are handed when it is applied).</summary>
        internal BacktestResult PerformItems
        {
            get { return result; }
        }
    }
}
