namespace App.Panels
{
    partial class ScalperPanel
    {
        /// <summary>
        /// The ids of the ladder's hotkey actions whose key-up the panel handles (OnKeyUp: releasing the
        /// key hides again the line or value the held key showed). Their numbers are the ones the ladder
        /// panel's other rendering switches on for the same six held keys (137/160, 146, 147/161, 148,
        /// 149, 150): ActionInfo.GetActionType() returns the action's id.
        /// </summary>
        internal static class TActions
        {
            public const int panelCloseOrdersClick = 137;
            public const int ClosePositionMarket = 160;
            public const int panelSLDn = 146;
            public const int DeletePendingOrders = 147;
            public const int CancelOrders = 161;
            public const int panelSLUp = 148;
            public const int panelEnCharge = 149;
            public const int panelAddOrders = 150;
        }

        /// <summary>Where the ladder panel docks when it is placed (the designer docks it at the right).</summary>
        internal enum PanelMode
        {
            DockRight = (int)WeifenLuo.WinFormsUI.Docking.DockState.DockRight
        }

        private PanelMode panelDocking;
    }
}
