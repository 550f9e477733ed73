using WeifenLuo.WinFormsUI.Docking;

namespace App.Panels
{
    /// <summary>The auto-hide state of a panel's dock state (the dock panel's DockHelper under the panels' names).</summary>
    public static class DockStateHelper
    {
    }
}
