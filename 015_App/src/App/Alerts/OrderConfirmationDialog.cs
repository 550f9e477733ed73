using System.Windows.Forms;
using com.TalnoNor.Trading.controls.element;

namespace App.Alerts
{
    /// <summary>The answer a sent-order notice is shown with (its default button).</summary>
    public enum OrderDialogResult
    {
        Yes,
        No
    }

    /// <summary>
    /// The notice the alerts list shows when a triggered alert has sent its order: the alert's text, then the sent
    /// order's confirmation text, with the alert's importance icon and one OK button. The "don't ask again" flag is
    /// left as it is (the notice offers no such choice); the two callbacks, the switch and the extra text the list
    /// passes (null, null, true, "") are not told apart anywhere and are taken unused.
    /// </summary>
    public static class OrderConfirmationDialog
    {
        public static OrderDialogResult Show(OrderTypes.OrderConfirmation order, string text, string caption, OrderDialogResult defaultResult,
            ref bool dontAskAgain, object first, object second, bool third, string extra, AdvancedMessageBoxIcon icon)
        {
            string orderText = order?.GetConfirmationText();
            string message = string.IsNullOrEmpty(orderText) ? text : text + "\n" + orderText;
            OrderEntry2.AdvancedMessageBox.ShowWithFocus(message, caption, MessageBoxButtons.OK, icon);
            return defaultResult;
        }
    }

    /// <summary>The alerts list's names on the sent order's confirmation.</summary>
    internal static class AlertsManagerScreenNames
    {
        /// <summary>The sent order as the notice shows it: its confirmation.</summary>
        public static OrderTypes.OrderConfirmation ToOrder(this OrderTypes.OrderConfirmation confirmation) => confirmation;
    }
}
