namespace BuilderPanels
{
    public partial class PerformancePanel
    {
        /// <summary>The panel's performance summary (the panel itself: its table and chart of the back test's result).</summary>
        internal PerformancePanel Summary
        {
            get { return this; }
        }

        /// <summary>Reads the back test's performance again and redraws the summary.</summary>
        internal void Reload()
        {
            UpdateData(true);
        }
    }
}
