namespace GradationScale
{
    /// <summary>
    /// The instrument of a heatmap tile: what the panel links by (its description), what the info strip names and shows
    /// the logo of (its display name), and what the map subscribes quotes for.
    /// </summary>
    internal class InstrumentInfo
    {
        internal InstrumentInfo(Trading.Orders.IInstrument instrument)
        {
            Instrument = instrument;
        }

        /// <summary>The instrument itself.</summary>
        public Trading.Orders.IInstrument Instrument { get; private set; }

        public LorbeVik.Cache.Instruments.InstrumentDescription InstrumentDescription => Instrument?.InstrumentDescription;

        public string DisplayName => Instrument?.DisplayName;

        public override string ToString()
        {
            return DisplayName ?? string.Empty;
        }
    }
}
