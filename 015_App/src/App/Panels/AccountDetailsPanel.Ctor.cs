using Core2;

namespace App.Panels
{
    partial class AccountDetailsPanel
    {
        /// <summary>
        /// The account details panel with the session's settings. The base constructor keeps the
        /// settings and builds the data provider (InitializeDataProvider); the toolbar with the
        /// account selector is laid out by jbInit, as the instrument details panel does it.
        /// </summary>
        public AccountDetailsPanel(global::Charting.AppContext app)
            : base(app, app.GetSettings())
        {
            InitializeComponent();
            jbInit();
        }

        /// <summary>
        /// The same panel with the settings the caller gives (the main window's account widget passes the session's
        /// GetSettings()) in place of app.GetSessionSettings().
        /// </summary>
        public AccountDetailsPanel(global::Charting.AppContext app, global::TradeHistory.SessionSettings settings)
            : base(app, settings)
        {
            InitializeComponent();
            jbInit();
        }

        /// <summary>The settings the rows are formatted with: the ones given to the base constructor.</summary>
        private SessionSettings mQuoteSettings => anyk;

        /// <summary>
        /// The account's asset balances were built anew (the account raises it with itself): the values are
        /// refreshed as for a reinit of the selected asset's balance, or of any when the panel follows every asset.
        /// </summary>
        private void OnAssetBalanceReinitialized(com.TalnoNor.Trading.cache.Account account)
        {
            OnAssetBalanceReinitialized(SelectedAsset == null ? null : account.GetAssetBalanceByName(SelectedAsset.Name)?.Asset);
        }
    }
}
