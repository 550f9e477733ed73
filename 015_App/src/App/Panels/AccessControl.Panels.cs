using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using LorbeVik.Cache.Instruments;

namespace App.Panels
{
    /// <summary>
    /// What the factory does for the panels it made: what may be dropped on them and what a drop
    /// does (an instrument or its serialized description links the symbol, a user links its
    /// accounts), and the order entry opened from a panel for its instrument and account.
    /// </summary>
    public partial class AccessControl
    {
        /// <summary>
        /// Every panel registers when it is made: the kinds of items it accepts by drag and drop.
        /// </summary>
        public void Register(ApplicationPanelBase panel)
        {
            panel.singleTypes = new Type[] { typeof(string), typeof(CachedInstrument), typeof(User) };
        }

        /// <summary>
        /// Items dropped on a panel; when several are dropped, the last one linked wins.
        /// </summary>
        public void attach(ApplicationPanelBase panel, object[] droppedItems)
        {
            foreach (object item in droppedItems)
            {
                if (item is global::Trading.Orders.IInstrument instrument)
                {
                    panel.SymbolLinking_In(instrument.InstrumentDescription, null);
                }
                else if (item is string text)
                {
                    panel.SymbolLinking_In(InstrumentDescription.Deserialize(text), null);
                }
                else if (item is User user)
                {
                    panel.AccountLinking_In(user.Accounts, null);
                }
            }
        }

        /// <summary>
        /// The MAM manager panel when one is open in a workspace or in a window of its own, else
        /// null (only one exists at a time).
        /// </summary>
        public static ApplicationPanelBase GetManagerByFeedConnectionForm()
        {
            foreach (ApplicationPanelBase panel in TalnoNor.Workspaces.WorkspaceManager.Instance.GetItemsOfType<ApplicationPanelBase>())
            {
                if (panel.ToString() == "NAMEMAMMANAGERPANEL")
                {
                    return panel;
                }
            }
            foreach (object form in System.Windows.Forms.Application.OpenForms)
            {
                ApplicationPanelBase panel = form as ApplicationPanelBase;
                if (panel != null && panel.ToString() == "NAMEMAMMANAGERPANEL")
                {
                    return panel;
                }
            }
            return null;
        }

        /// <summary>
        /// The details of a report message (an event or a deal ticket) in a pop-up screen.
        /// </summary>
        public void ShowEventDialog(App.Messages2.DetailMessage message, SessionSettings settings, TradeHistory.DataCache2 dataCache)
        {
            App.ConnectionSetup.ConfirmationScreen.ShowPopup(message.Name, message.Time, message.Data, settings, dataCache, message.Instrument);
        }

        /// <summary>
        /// An order entry for the panel's instrument and account; the account is linked after the
        /// order entry is made, so it overrides the order entry's own choice.
        /// </summary>
        public void ShowOrder(ApplicationPanelBase panel)
        {
            ApplicationPanelBase orderEntry = OpenPanel("NAME_ADVANCED_ORDER_ENTRY_PANEL");
            if (orderEntry == null || panel == null)
            {
                return;
            }
            global::Trading.Orders.IInstrument instrument = panel.getInstrument();
            if (instrument != null)
            {
                orderEntry.SymbolLinking_In(instrument.InstrumentDescription, null);
            }
            Account account = panel.GetAccount();
            if (account != null)
            {
                orderEntry.AccountLinking_In(new List<Account> { account }, null);
            }
        }
        /// <summary>
        /// A drag over a panel: copy when the first dragged item is of a kind the panel registered
        /// (by exact type), else refused. A single string is taken as a one-item drop.
        /// </summary>
        public void HandleDragEnter(ApplicationPanelBase sender, System.Windows.Forms.DragEventArgs e)
        {
            object[] droppedItems = null;
            if (e.Data.GetDataPresent(typeof(object[])))
            {
                droppedItems = (object[])e.Data.GetData(typeof(object[]));
            }
            else if (e.Data.GetDataPresent(typeof(string)))
            {
                droppedItems = new object[] { e.Data.GetData(typeof(string)) };
            }
            if (sender == null || sender.singleTypes == null || droppedItems == null)
            {
                e.Effect = System.Windows.Forms.DragDropEffects.None;
                return;
            }
            if (droppedItems.Length == 0)
            {
                e.Effect = System.Windows.Forms.DragDropEffects.Copy;
                return;
            }
            object first = droppedItems[0];
            bool allowed = first != null && Array.IndexOf(sender.singleTypes, first.GetType()) >= 0;
            e.Effect = allowed ? System.Windows.Forms.DragDropEffects.Copy : System.Windows.Forms.DragDropEffects.None;
        }

        /// <summary>
        /// The panel of a plug-in component (a toolbar or menu click) in the active workspace; a
        /// component that allows one instance only is brought forward when open and gives null.
        /// </summary>
        public ApplicationPanelBase CreateExternalPanel(global::com.TalnoNor.Trading.commons.external.IExternalComponent content, bool populate, bool show)
        {
            if (content == null)
            {
                return null;
            }
            global::AccountPerformance.ISingleInstanceApp single = content as global::AccountPerformance.ISingleInstanceApp;
            if (single != null && single.OnlySinleInstance)
            {
                foreach (ApplicationPanelBase open in TalnoNor.Workspaces.WorkspaceManager.Instance.GetItemsOfType<ApplicationPanelBase>())
                {
                    if (open is global::ExternalComponentPanels.ExternalComponentPanel && open.ToString() == content.ComponentName)
                    {
                        open.Activate();
                        return null;
                    }
                }
            }
            global::Charting.AppContext app = session as global::Charting.AppContext ?? global::Charting.AppContext.Instance;
            ApplicationPanelBase panel = new global::ExternalComponentPanels.ExternalComponentPanel(app, content);
            TalnoNor.Workspaces.WorkspaceManager.Instance.ActiveWorkspace.AddPanel(panel, show);
            if (populate)
            {
                panel.populate();
            }
            return panel;
        }

        /// <summary>
        /// The panel an item's instrument is shown in (a news item's ticker): a new chart in the
        /// active workspace; the caller links the instrument to it.
        /// </summary>
        public ApplicationPanelBase GetLinkedPanel(bool populate, bool show)
        {
            if (show)
            {
                ApplicationPanelBase shown = OpenPanel("NAME_TERCERACHART_PANEL");
                if (shown != null && populate)
                {
                    shown.populate();
                }
                return shown;
            }
            ApplicationPanelBase panel = CreatePanel("NAME_TERCERACHART_PANEL");
            if (panel == null)
            {
                return null;
            }
            TalnoNor.Workspaces.WorkspaceManager.Instance.ActiveWorkspace.AddPanel(panel, false);
            if (populate)
            {
                panel.populate();
            }
            return panel;
        }
    }
}
