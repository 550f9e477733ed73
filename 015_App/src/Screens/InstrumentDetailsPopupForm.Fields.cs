namespace Screens
{
    partial class InstrumentDetailsPopupForm
    {
        private System.ComponentModel.IContainer components;
        private QuickTableControls.QuickTable resultsTable;
        private static InstrumentDetailsPopupForm instance;
    }
}
