namespace TradeApi.History
{
    /// <summary>
    /// The program's side of HistoricalData: the script context the data was made for and the
    /// series (bar store) it reads.
    /// </summary>
    public abstract partial class HistoricalData
    {
        internal ScriptEngine.ScriptContext cache;
        internal Charting3.ChartHost cashItem;
    }
}
