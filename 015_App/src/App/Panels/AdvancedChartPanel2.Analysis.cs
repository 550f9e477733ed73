using ChartElements;

namespace App.Panels
{
    partial class AdvancedChartPanel2
    {
        // The analysis the chart panel lays over its chart for the all-price and time-and-sales side panels: the bar
        // analysis elements, the time-and-sales indicator, the all-price markers, and the all-price panel's settings
        // (what jbInit and the layout piece create and pass around; the .4 piece names the two analysis elements
        // with a leading underscore). Their types are declared nowhere yet, so they stand in a piece of their own.
        private BarAnalysisElement allPriceAnalysis;
        private BarAnalysisElement timeSalesAnalysis;
        private BarAnalysisElement _allPriceAnalysis { get { return allPriceAnalysis; } set { allPriceAnalysis = value; } }
        private BarAnalysisElement _timeSalesAnalysis { get { return timeSalesAnalysis; } set { timeSalesAnalysis = value; } }
        private TimeSalesIndicator timeSalesIndicator;
        private PriceMarkersElement allPriceMarkers;
        private AllPrice_Model allPriceSettings = new AllPrice_Model();
        private TimeSalesSideSettings timeSalesSettings = new TimeSalesSideSettings();
        // The tool bar's all-prices button shows the side panel's state (shown or not).
        private bool isAllPriceChecked => allPriceSettings != null && allPriceSettings.IsVisible;
    }
}
