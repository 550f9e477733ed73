/*
 * Hosts an account operations grid control that fills the panel, loads its operations once data
 * has arrived, and exchanges accounts with linked panels. The constructor builds the menus,
 * creates the control, binds search to its grid and sizes the panel. Clicking sends the selected
 * row's account out through linking, and incoming linked accounts become grid filters. Destroy
 * unsubscribes the control and clears the field that the other handlers check.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using TradeLogic;
using System.Linq;
using Controls2;
using OrderEntry2;
using AccountLookup;
using LoadState = FormActivation.PanelState;

namespace App.Panels
{
    /// <summary>
    /// Account Operation Panel
    /// </summary>
    [ScreenName("AccountOperationPanel")]
    public partial class AccountOperationPanel : ApplicationPanelBase
    {
        #region Constructors
        /// <summary>
        /// The base receives the shared context instance, while Core keeps the context passed in.
        /// </summary>
        public AccountOperationPanel(global::Charting.AppContext FApp) : base(global::Charting.AppContext.Instance)
        {
            Core = FApp;

            zdk = false;
            zcg = true;

            // Popup menu and hotkeys are built before the control exists.
            jbInit();

            UpdatePanelName();
            xpa = new AccountOperationControl(this);
            xpa.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Controls.Add(xpa);
            // Search binds to the control's grid, so it must follow the control's creation.
            InitializeSearchControl(xpa.ahxf, null);
            SetSizeLimited(900, 375);
            PositionOnOwner();

            HelpTopic = "AccountOperation.helpIndex";
        }
        #endregion Constructors

        #region Initialize the form

        public override void jbInit()
        {
            BuildPopupMenu(true);
            ProcessHotkeysMenu();
        }
        #endregion

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            // The field is null after destroy, so theme changes then only reach the base.
            if (xpa != null)
            {
                xpa.ThemeChanged();
            }
        }

        public override string PanelHeader
        {
            get
            {
                return global::Charting.Localization2.Translate("panel.AccountOperationPanel");
            }
        }

        #region populate()
        public override void populate()
        {
            base.populate();
            // Operations load only once the load state reaches dataArrived; earlier populate calls
            // return after the base work.
            if (m_panelMode != LoadState.dataArrived)
                return;

            if (xpa != null)
            {
                xpa.LoadOperations();
            }

        }
        #endregion

        #region Misc functions
        /// <summary>
        /// Does nothing while the action gate is enabled. A selected row with an account sends just
        /// that account; a selected row without one sends nothing; no selection sends the
        /// all-accounts item.
        /// </summary>
        public void OnAccountSelectionClick(object sender, MouseEventArgs e)
        {
            if (Instruments2.ActionGate.IsEnabled())
                return;
            Account rczj = null;
            if (xpa.ahxf.SelectedTableRows.Count > 0)
            {
                AccountOperationRow row = xpa.ahxf.SelectedTableRows[0].Item as AccountOperationRow;
                if (row != null && row.Account != null)
                    rczj = (xpa.ahxf.SelectedTableRows[0].Item as AccountOperationRow).Account;

                if (rczj != null)
                {
                    AccountLinking_Out(rczj.ToList());
                    return;
                }
            }
            else
            {
                AccountLinking_Out(AccountLookup2.AllAccountItem.ToList());
            }
        }
        public override string ToString()
        {
            return ("NAMEACCOUNTOPERATIONPANEL");
        }
        public override void destroy()
        {
            base.destroy();
            // Base teardown runs first, then the control is unsubscribed and released.
            if (xpa != null)
            {
                xpa.Unsubscribe();
                xpa = null;
            }
        }

        public override void AccountLinking_In(List<Account> accounts, ApplicationPanelBase app = null)
        {
            base.AccountLinking_In(accounts, app);            
            // Filters are rebuilt from the received accounts after the base has processed the
            // link.
            xpa.ApplyConditions(BuildAccountFilters(accounts, 1));
        }
        #endregion Misc functions
    }
}
