using System.Collections.Generic;
using TalnoNor.Workspaces;

namespace Screens
{
    /// <summary>
    /// The strategies the session runs on accounts as the main window hands them to its panels (ProcessPendingOrders),
    /// and the session's rights reloaded after the plugins menu is rebuilt.
    /// </summary>
    internal static class MainFormPerformNames
    {
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Charting.UserSession, List<Performance.IAccountPerformItems>> performItemsOfSession =
            new System.Runtime.CompilerServices.ConditionalWeakTable<Charting.UserSession, List<Performance.IAccountPerformItems>>();

        extension(Charting.UserSession session)
        {
            /// <summary>The strategies running on the session's accounts (the session's own list; empty until one is started).</summary>
            public List<Performance.IAccountPerformItems> GetPerformItems()
            {
                return performItemsOfSession.GetValue(session, s => new List<Performance.IAccountPerformItems>());
            }

            /// <summary>
            /// The session is set to the current login's account (Utils.CurrentAccountLogin, chosen just before): the
            /// session settings' selected account; nothing changes while that login has no account.
            /// </summary>
            public void PrepareSession()
            {
                TradeHistory.ClientSettings settings = TradeHistory.TradeApplication.Instance?.Session;
                if (settings == null || string.IsNullOrEmpty(com.TalnoNor.Trading.util.Utils.CurrentAccountLogin))
                {
                    return;
                }
                com.TalnoNor.Trading.cache.Account account = session.GetAccountCache().GetByAccountLogin(com.TalnoNor.Trading.util.Utils.CurrentAccountLogin);
                if (account != null)
                {
                    settings.SetAccount(account);
                }
            }

        }

        extension(App.Panels.GridPanel)
        {
            /// <summary>
            /// A strategy's item is handed to the panels: the open positions and orders views refill, so a view that
            /// lists the strategy's orders and positions takes it up (the builder's strategy views read their source
            /// when they fill).
            /// </summary>
            public static void ProcessPerformItem(Performance.IAccountPerformItems item)
            {
                WorkspaceManager manager = WorkspaceManager.Instance;
                if (manager == null || item == null)
                {
                    return;
                }
                foreach (Positions.OrdersPanel panel in manager.GetPanels<Positions.OrdersPanel>())
                {
                    panel.populate();
                }
                foreach (Positions.PositionsPanel panel in manager.GetPanels<Positions.PositionsPanel>())
                {
                    panel.populate();
                }
            }
        }
    }
}
