using LorbeVik.Cache.Instruments;

namespace BuilderPanels
{
    partial class EditorsPanel
    {
        /// <summary>
        /// The instrument and period the editor was opened for (a strategy made from a chart, BuilderManager.
        /// CreateStrategyPanel); the back-test settings take the instrument as their default (DefaultInstrument).
        /// </summary>
        internal InstrumentDescription Symbol { get; set; }

        internal int Period { get; set; }
    }
}
