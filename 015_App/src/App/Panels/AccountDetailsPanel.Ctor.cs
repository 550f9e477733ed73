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
        public AccountDetailsPanel(Core2.AppContext app)
            : base(app, app.GetSessionSettings())
        {
            InitializeComponent();
            jbInit();
        }

        /// <summary>The settings the rows are formatted with: the ones given to the base constructor.</summary>
        private SessionSettings mQuoteSettings => anyk;
    }
}
