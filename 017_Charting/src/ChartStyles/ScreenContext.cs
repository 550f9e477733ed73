using System.Collections;

namespace ChartStyles
{
    /// <summary>
    /// What opens the chart's screens (settings, properties, lookups, confirmations ...): the
    /// chart panel (ChartPanelContext). An indicator opens its properties screen through it.
    /// </summary>
    public interface ScreenContext
    {
        object ShowScreen(Charting.ScreenType type, Hashtable parameters);
    }
}
