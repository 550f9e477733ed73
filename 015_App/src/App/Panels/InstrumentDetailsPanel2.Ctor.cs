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
        public InstrumentDetailsPanel2(global::Charting.AppContext app, bool hideTopPanel = false, Account account = null)
            : base(app, app.GetSettings())
        {
            linkedAccount = account;
            instrumentsLookup = new AdvancedSymbolLookup(global::Charting.UserSession.Current);
            jbInit();
            ShowToolBar = !hideTopPanel;
            global::Charting.UserSession.Current.GetInstrumentCache().OnUpdateInstrumentEvent += this.OnInstrumentChanged;
            global::Charting.UserSession.Current.GetAccountCache().AddAccountListener(new AccountChangedHandler(this.OnAccountChanged));
            global::Charting.UserSession.Current.AddCommissionPlanListener(new Action<CommissionPlan>(this.OnCommissionPlanChanged));
            base.DragEnter += this.OnDragEnter;
            this.DragDrop += this.OnDragDrop;
            HelpTopic = "InstrumentDetails.helpIndex";
        }
    }
}
