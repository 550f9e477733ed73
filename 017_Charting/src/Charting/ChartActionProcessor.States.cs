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

        /// <summary>A drawing asks the processor to open one of the panel's screens (the chart's screen context).</summary>
        public object ShowScreen(ScreenType screen, System.Collections.Hashtable parameters) { return chart.Screens.ShowScreen(screen, parameters); }
    }
}
