namespace App.Panels
{
    partial class TradingCentralChartPanel
    {
        /// <summary>The element that draws the research levels on the chart.</summary>
        public TradingCentralLevelsRenderer LevelsIndicator => tclp;
    }

    public partial class TradingCentralLevelsRenderer
    {
        /// <summary>The levels shown (the Trading Central panel's name for Levels).</summary>
        public com.TalnoNor.Trading.TradingCentral.ChartLevels ChartLevels
        {
            get { return Levels; }
            set { Levels = value; }
        }
    }
}
