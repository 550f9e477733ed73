using LorbeVik.Cache.Instruments;

namespace Screens
{
    /// <summary>
    /// What a new chart opens with (program.ini _defaultInstrumentDescriptions and _defaultTimeFrame,
    /// which the main window reads with its settings): the symbol and the time frame.
    /// </summary>
    public static class ChartDefaults
    {
        public static InstrumentDescription DefaultInstrument { get; set; }

        public static Parties.TimeFrame DefaultTimeFrame { get; set; }
    }
}
