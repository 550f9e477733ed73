using Omnibus.Blotter;

namespace App.Panels
{
    partial class OmnibusAccountsManagementPanel
    {
        // The panel's three parts and the splitter between the accounts grid and the blotter (the
        // constructor makes them): the account selection bar, the omnibus accounts grid, the blotter.
        private OmnibusTopControl xeh;
        private OmnibusAccountsControl xei;
        private OmnibusBlotterControl xej;
        private Controls2.AdvancedSplitter xek;
    }
}
