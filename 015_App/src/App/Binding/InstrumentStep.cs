namespace App.Binding
{
    /// <summary>
    /// An option of a settings number field (the last of its options): the instrument whose price steps the number
    /// follows, and the largest value the steps are built up to (UiHelper.BuildNumericIntervals).
    /// </summary>
    public class InstrumentStep
    {
        public InstrumentStep(IInstrument instrument, decimal step)
        {
            Instrument = instrument;
            Step = step;
        }

        public IInstrument Instrument { get; private set; }

        public decimal Step { get; private set; }
    }
}
