namespace Charting
{
    /// <summary>
    /// The price the relative (percent) and logarithmic price scales are measured from: the first
    /// bar on the screen, the first bar of the data, or the start of the trading day (the last
    /// trade price). ChartSeries2 also names them by the bar they take (ByLeftBar, ByFirstBar,
    /// ByTradePrice).
    /// </summary>
    public enum RelativeCalcType
    {
        BeginOfTheScreen = 0,
        BeginOfTheData = 1,
        BeginOfTheDay = 2,

        ByLeftBar = BeginOfTheScreen,
        ByFirstBar = BeginOfTheData,
        ByTradePrice = BeginOfTheDay,
    }
}
