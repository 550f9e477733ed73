using System.Windows.Forms;
using TradeHistory;

namespace Core2
{
    /// <summary>
    /// Enables a menu item or button by the result of a permission check (ValidationResult =
    /// TradeHistory.TradeAccessResult): an allowed result enables it with the given tooltip, a
    /// denied one disables it and shows the reason as its tooltip.
    /// </summary>
    public static class MenuHelper
    {
        public static void ApplyValidation(ToolStripItem item, TradeAccessResult result, string tooltip)
        {
            if (item == null)
                return;
            bool allowed = result == null || result.IsAllowed;
            item.Enabled = allowed;
            item.ToolTipText = allowed ? tooltip : result.Message;
        }

        public static void ApplyValidation(Control control, TradeAccessResult result, string tooltip)
        {
            if (control == null)
                return;
            control.Enabled = result == null || result.IsAllowed;
        }

        public static void setEnableButton(ToolStripItem item, TradeAccessResult result, string tooltip = null)
        {
            ApplyValidation(item, result, tooltip);
        }

        public static void ApplyCheck(ToolStripItem item, TradeAccessResult result)
        {
            ApplyValidation(item, result, null);
        }

        /// <summary>The positions menu's name for ApplyCheck of a combined result; with no reason to show, the given tooltip.</summary>
        public static void setEnableButton(ToolStripItem item, TradeAccessResultSet result, string tooltip = null)
        {
            ApplyCheck(item, result);
            if (item != null && item.ToolTipText == null)
                item.ToolTipText = tooltip;
        }

        /// <summary>The combined result of several checks: a blocked set disables the item and shows its first reason.</summary>
        public static void ApplyCheck(ToolStripItem item, TradeAccessResultSet result)
        {
            if (item == null)
                return;
            bool allowed = result == null || result.IsBlocked;
            item.Enabled = allowed;
            item.ToolTipText = allowed || result.Reasons.Count == 0 ? null : result.Reasons[0].Message;
        }
    }
}
