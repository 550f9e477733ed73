namespace TradeApi.History
{
    /// <summary>
    /// The program's side of HistoricalDataManager: the context of the script it serves.
    /// </summary>
    public sealed partial class HistoricalDataManager
    {
        private readonly ScriptEngine.ScriptContext scriptCache;
    }
}
