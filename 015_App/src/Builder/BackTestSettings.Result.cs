namespace Builder
{
    public partial class BackTestSettings
    {
        /// <summary>The optimization result applied to the back tester for these settings (null until one is applied).</summary>
        internal SelectedResultInfo SelectedResult { get; set; }

        /// <summary>The performance items the back tester shows for these settings: those of the applied result.</summary>
        internal Indicators.IScriptRuntime PerformItems
        {
            get { return SelectedResult != null ? SelectedResult.PerformItems : null; }
        }
    }
}
