namespace Builder
{
    /// <summary>
    /// The optimization result the user applied to the back tester (OptimizerPanel's "view on backtesting"): its
    /// performance items are what the back tester's panels then show for these settings (BackTestSettings.PerformItems).
    /// </summary>
    internal class SelectedResultInfo
    {
        public Indicators.IScriptRuntime PerformItems { get; set; }
    }
}
