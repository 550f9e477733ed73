namespace Charting
{
    /// <summary>
    /// The range of bars a chart or a series shows.
    /// </summary>
    public enum RangeKind
    {
        None = 0,
        Day = 1,
        Default = 2,
        Custom = 3,
        Session = 4,
        Exchange = 5,
        ExchangeShiftFromServer = 6,
        Client = 7,
        CalcMode10High = 8,
    }
}
