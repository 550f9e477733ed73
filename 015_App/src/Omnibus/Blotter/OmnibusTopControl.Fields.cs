namespace Omnibus.Blotter
{
    partial class OmnibusTopControl
    {
        /// <summary>The bar's own id, made once per instance.</summary>
        private string _guid;

        /// <summary>The application whose omnibus accounts the bar lists.</summary>

        // The account lookup on the left and the refresh button on the right (InitializeControl makes them).
        private AccountLookup.AccountLookup2 usersLookup;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton refreshAllChartsButton;
    }
}
