using WeifenLuo.WinFormsUI.Docking;

namespace App.Panels
{
    /// <summary>The auto-hide state of a panel's dock state (the dock panel's DockHelper under the panels' names).</summary>
    public static class DockStateHelper
    {
        /// <summary>The state toggled between docked and auto-hidden (DockLeft and DockLeftAutoHide ...).</summary>
        public static DockState GetAutoHidden(DockState state)
        {
            return DockHelper.ToggleAutoHideState(state);
        }

        public static bool IsAutoHidden(DockState state)
        {
            return DockHelper.IsDockStateAutoHide(state);
        }
    }
}
