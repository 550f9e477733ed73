namespace App.Panels
{
    /// <summary>How the chart shows the all-prices side panel's figures: as an indicator, or as its bar analysis beside the bars.</summary>
    public enum SeriesDisplayMode
    {
        Indicator,
        BarAnalysis,
    }
}
