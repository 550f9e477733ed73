using System;
using AccountLookup;
using com.TalnoNor.Trading.cache.Comissions;
using Account = com.TalnoNor.Trading.cache.Account;
using AccountChangedHandler = Accounts2.AccountEventHandler;

namespace App.Panels
{
    partial class InstrumentDetailsPanel2
    {
        /// <summary>
        /// The details panel with the session's settings. hideTopPanel hides the header with the symbol lookup;
        /// account is the account whose rules, margins and fees the rows show (null: the current account).
        /// The subscriptions made here are the ones destroy() removes (instrument updates, account changes,
        /// commission plan changes, drag and drop of a symbol), as the older rendering's constructor made them.
        /// </summary>
        public InstrumentDetailsPanel2(Core2.AppContext app, bool hideTopPanel = false, Account account = null)
            : base(app, app.GetSettings())
        {
            linkedAccount = account;
            instrumentsLookup = new AdvancedSymbolLookup(app.AccountData);
            jbInit();
            ShowToolBar = !hideTopPanel;
            Core2.AppContext.Instance.AccountData.GetInstrumentCache().OnUpdateInstrumentEvent += this.OnInstrumentChanged;
            Core2.AppContext.Instance.AccountData.GetAccountCache().AddAccountListener(new AccountChangedHandler(this.OnAccountChanged));
            Core2.AppContext.Instance.AccountData.AddCommissionPlanListener(new Action<CommissionPlan>(this.OnCommissionPlanChanged));
            base.DragEnter += this.OnDragEnter;
            this.DragDrop += this.OnDragDrop;
            HelpTopic = "InstrumentDetails.helpIndex";
        }
    }
}
