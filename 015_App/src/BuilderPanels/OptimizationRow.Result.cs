namespace BuilderPanels
{
    public partial class OptimizationRow
    {
        /// <summary>The stored back-test result the row shows (one pass of the optimizer or one walk-forward step).</summary>
        private BacktestResult result;
    }
}
