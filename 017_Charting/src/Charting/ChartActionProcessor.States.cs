namespace Charting
{
    public partial class ChartActionProcessor
    {

        /// <summary>A drawing asks the processor to open one of the panel's screens (the chart's screen context).</summary>
        public object ShowScreen(ScreenType screen, System.Collections.Hashtable parameters) { return chart.TerminalScreens.ShowScreen(screen, parameters); }
    }
}
