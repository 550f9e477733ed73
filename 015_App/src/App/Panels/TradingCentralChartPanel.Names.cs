namespace App.Panels
{
    partial class TradingCentralChartPanel
    {
        /// <summary>The element that draws the research levels on the chart.</summary>
        public TradingCentralLevelsRenderer LevelsIndicator => tclp;
    }
}
