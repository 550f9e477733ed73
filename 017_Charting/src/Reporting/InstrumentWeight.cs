/*
 * Pairs an instrument with its percentage weight. Both fields are readonly, so a weight cannot
 * change after construction.
 */
namespace Reporting
{
    public partial class InstrumentWeight
    {
        public readonly double Percent;

        /// <summary>The instrument the weight is given to.</summary>
        public readonly IInstrument Instrument;

        public InstrumentWeight(IInstrument instrument, double percent)
        {
            Instrument = instrument;
            Percent = percent;
        }
    }
}
