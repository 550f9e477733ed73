namespace Reporting
{
    public partial class InstrumentWeight
    {
        /// <summary>
        /// A percentage, stored as given without any range check.
        /// </summary>
        public readonly double Percent;

        public InstrumentWeight(Instrument instrument, double percent)
        {
            Instrument = instrument;
            Percent = percent;
        }
    }
}
