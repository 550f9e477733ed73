using System.Collections.Generic;

namespace App.Panels
{
    /// <summary>
    /// The chart panel's own settings and lists the screen and action pieces (.3, .6) read: the client switch for
    /// scrolling by a long press on the price scale (off unless set), the panel's extra actions (none registered), and
    /// the side order entry under the name the refresh gives it.
    /// </summary>
    partial class AdvancedChartPanel2
    {
        private sealed class ChartClientSettings
        {
            /// <summary>A long press on the price scale scrolls the chart (unset: off).</summary>
            public bool? ClickOnPriceScaleAutoScroll { get; set; }
        }

        private readonly ChartClientSettings clientSettings = new ChartClientSettings();

        private readonly List<global::AccountSelection.ActionInfo> advancedChartPanelActions = new List<global::AccountSelection.ActionInfo>();
    }
}
