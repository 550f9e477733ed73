namespace Charting
{
    public partial class ChartActionProcessor
    {
        /// <summary>
        /// The chart's parts tell the processor that the states it reports have changed (a volume
        /// profile started or finished loading, the selected drawings changed): its listeners
        /// (the panel's tool bars and menus) read them again.
        /// </summary>
        public void Invalidate() { RaiseStateChanged(); }
        public void RefreshToolsState() { RaiseStateChanged(); }
    }
}
