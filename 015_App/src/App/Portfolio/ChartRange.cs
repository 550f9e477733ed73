namespace App.Portfolio
{
    /// <summary>
    /// What the returns panel charts, chosen in its range selector (listed in this order): the
    /// portfolio's own returns, or the returns of its assets. The panel asks the server for the
    /// matching statistics (ReturnsWithStat / AssetsReturnsWithStat) and the chart is switched with it.
    /// The selector shows each value's localized name (the value's name is its key).
    /// </summary>
    public enum ChartRange
    {
        Portfolio,
        Assets
    }
}
