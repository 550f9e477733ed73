namespace Builder
{
    public partial class BackTestSettings
    {
        /// <summary>The optimization result applied to the back tester for these settings (null until one is applied).</summary>
        internal SelectedResultInfo SelectedResult { get; set; }

        /// <summary>The performance items the back tester shows for these settings: those of the applied result.</summary>
        internal IPerformItems PerformItems
        {
            get { return SelectedResult != null ? SelectedResult.PerformItems : null; }
        }

        /// <summary>The main instrument of the test (the one the combo of the back tester shows first).</summary>
        internal GAIB MainInstrument
        {
            get { return Instrument; }
        }

        /// <summary>The test's other instruments, in the order the back tester's combo lists them after the main one.</summary>
        internal System.Collections.Generic.List<com.TalnoNor.Trading.util.ScripItemBackTestingData> OtherInstruments
        {
            get { return additionalInstruments; }
        }
    }
}
