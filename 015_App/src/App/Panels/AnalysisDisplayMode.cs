namespace App.Panels
{
    /// <summary>How the chart shows the time-and-sales side panel's figures: as an indicator, or as its bar analysis beside the bars.</summary>
    public enum AnalysisDisplayMode
    {
        Indicator,
        BarAnalysis,
    }
}
