using System;
using System.Collections.Generic;
using AdvancedControls;

namespace App.Panels
{
    /// <summary>
    /// The all-prices side panel as the chart panel's tear-down and update piece names it (its price chart): the
    /// selected prices (the series the chart highlights), the accepted prices (the chart's markers), the load's end
    /// (the chart refreshes) and the loading state (the chart's loading indicator); the chart's range selection
    /// reaches it as ApplyRange, and the chart's first data as OnDataLoaded.
    /// </summary>
    public partial class AllPricePanel
    {

        /// <summary>The chart's series has its first data: the prices are loaded for it when the panel is shown.</summary>
        public void OnDataLoaded()
        {
            if (cashItem != null && settings != null && settings.IsVisible)
            {
                StartLoading();
            }
        }
    }
}
