namespace BuilderPanels
{
    /// <summary>
    /// A saved back-test result keeps each order's instrument as text (OrderHistory.InstrumentStr: the instrument's
    /// display name when it was saved). When the current session no longer knows the instrument by its saved tradable
    /// id, the result reads the text as the instrument of today's list: ConvertToNewInstrument gives the tradable id of
    /// the instrument of that name (the text itself when no instrument has it), and the session's instrument cache
    /// (GetInstrumentAutoCreation) looks it up by that id and the order's route.
    /// </summary>
    internal static class BacktestResultNames
    {
        extension(Trading.Orders.CachedInstrument)
        {
            public static string ConvertToNewInstrument(string instrumentText)
            {
                if (string.IsNullOrEmpty(instrumentText))
                    return instrumentText;
                App.DataSource.InstrumentCache instruments = Charting.UserSession.Current?.DCache?.Instruments;
                var instrument = instruments?.GetInstrumentByName(instrumentText, true) ?? instruments?.GetInstrumentByName(instrumentText);
                return instrument != null && !string.IsNullOrEmpty(instrument.TradableId) ? instrument.TradableId : instrumentText;
            }
        }

        extension(Charting.UserSession session)
        {
            public App.DataSource.InstrumentCache GetInstrumentAutoCreation()
            {
                return session.DCache?.Instruments;
            }
        }
    }
}
