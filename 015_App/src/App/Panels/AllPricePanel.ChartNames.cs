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
        public event Action<List<double>> PriceSeriesChanged { add { PricesSelectionChanged += value; } remove { PricesSelectionChanged -= value; } }

        public event Action<List<double>> PriceMarkersChanged { add { PricesAccepted += value; } remove { PricesAccepted -= value; } }

        public event EventHandler RefreshRequested { add { DataLoadFinished += value; } remove { DataLoadFinished -= value; } }

        public event RefreshHandler AutoScaleChanged { add { LoadingStateChanged += value; } remove { LoadingStateChanged -= value; } }

        /// <summary>The range the chart's analysis bar selected (DateTime binary values as doubles, as SetTimeRange takes them).</summary>
        public void ApplyRange(double fromUTC, double toUTC)
        {
            SetTimeRange(fromUTC, toUTC);
        }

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
