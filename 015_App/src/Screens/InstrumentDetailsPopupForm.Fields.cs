namespace Screens
{
    partial class InstrumentDetailsPopupForm
    {
        private QuickTableControls.QuickTable resultsTable;
        private static InstrumentDetailsPopupForm instance;
    }
}
