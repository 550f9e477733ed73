using System.Windows.Forms;

namespace com.TalnoNor.Trading.controls.AdvancedStyle
{
    /// <summary>
    /// The drop-down of an AdvancedButton's sub-items. With StandardContextMenuBehaviour it closes
    /// when an item is clicked, like any context menu; without it, it stays open so that several
    /// items can be picked in a row.
    /// </summary>
    public class SubItemsDropDown : ContextMenuStrip
    {
        public bool StandardContextMenuBehaviour { get; set; } = true;

        protected override void OnClosing(ToolStripDropDownClosingEventArgs e)
        {
            if (!StandardContextMenuBehaviour && e.CloseReason == ToolStripDropDownCloseReason.ItemClicked)
                e.Cancel = true;
            base.OnClosing(e);
        }
    }
}
