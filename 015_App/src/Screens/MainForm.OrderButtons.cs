namespace Screens
{
    public partial class MainForm
    {
        /// <summary>
        /// The tick's pass over the order panels' buttons: every open orders panel (all workspaces) checks again which
        /// of its cancel buttons may be pressed (trading restrictions, the account filter, the selection) - its
        /// UpdateTotal, which starts with that check.
        /// </summary>
        private static class JalleTor
        {
            public static void UpdateOrderQueryButtonsDisableStatus()
            {
                TalnoNor.Workspaces.WorkspaceManager manager = TalnoNor.Workspaces.WorkspaceManager.Instance;
                if (manager == null)
                {
                    return;
                }
                foreach (Positions.OrdersPanel panel in manager.GetPanels<Positions.OrdersPanel>())
                {
                    panel.UpdateTotal();
                }
            }
        }
    }
}
