namespace Omnibus.Blotter
{
    partial class OmnibusAccountsControl
    {
        /// <summary>The control's own id, made once per instance.</summary>
        private string _guid;

        /// <summary>The application whose market data the account rows show.</summary>
        private Charting.AppContext _appLink;

        /// <summary>The panel that hosts the grid (its popup menu and command handler; may be null).</summary>
        private App.Panels.ApplicationPanelBase _parentPanel;

        /// <summary>The omnibus accounts' data source the grid is filled from.</summary>
        private Instruments2.OmnibusAccountsReadModel _accountsReadModel;

        /// <summary>The accounts grid.</summary>
        private QuickTableControls.QuickTable accountsDataGridPanel;

        /// <summary>Raised with the selected omnibus account's login (null: none selected).</summary>
        public event System.Action<string> OmnibusSelectedItemChanged;
    }
}
