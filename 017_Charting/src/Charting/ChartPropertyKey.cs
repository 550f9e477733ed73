namespace Charting
{
    /// <summary>
    /// The settings of a chart's model (ChartSettings) whose changes the chart follows.
    /// </summary>
    public enum ChartPropertyKey
    {
        Gaib = 0,
        Account = 1,
        Selection = 2,
        DrawingType = 3,
        Scale = 4,
        ExtendedMode = 5,
        SkipGaps = 6,
        SeriesKind = 7,
        StartDate = 8,
        Instrument = 9,
        Interval = 11,
        HistoryMode = 12,
        ShowEmptyBars = 13,
        ShowAllSessions = 14,

        // The chart panel's names for the changes it follows: its title shows the instrument, its time-frame box the
        // selected time frame (the model's Selection), its drawing combo the allowed drawing types, and its tool
        // buttons the functions the account allows.
        Title = Instrument,
        Periods = Selection,
        DrawingTypes = DrawingType,
        Functions = Account,
    }
}
