namespace Builder
{
    public partial class BackTestSettings
    {
        /// <summary>The editor tab whose script these settings test (the panel given to the constructor).</summary>
        internal BuilderPanels.EditorsPanel EditorsPanel
        {
            get { return editorsPanel; }
        }

        /// <summary>The history range of the back-test (the "Range" setting).</summary>
        internal Optimization.RangeType Range
        {
            get { return rangeType; }
        }
    }
}
