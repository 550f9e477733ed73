using System.Collections.Generic;

namespace Charting
{
    public partial class IndicatorsRenderer
    {
        /// <summary>
        /// The overlays' windows the renderer draws (each overlay's sub-window, with the overlay as
        /// its MainItem): the chart registers an overlay's window here when it adds the overlay.
        /// </summary>
        public List<SubWindow> OverlayWindows => AdvChartItems;
    }
}
