using com.TalnoNor.Trading.Alerts;
using com.TalnoNor.Trading.controls.element;

namespace App.Alerts
{
    /// <summary>
    /// The alerts list's names of the alert values: activating an alert is starting it, removing it deleting it; an
    /// informative alert only notifies; a window notice is the pop-up; the notices an alert's settings ask for are its
    /// Notifications. The importance-coloured information icons are the message box's alert icons (red = high, yellow =
    /// medium, green = low, as the list picks them by importance).
    /// </summary>
    public static class AlertListNames
    {
        extension(AlertCommand)
        {
        }

        extension(AlertAction)
        {
        }

        extension(AlertNotification)
        {
        }

        extension(AdvancedMessageBoxIcon)
        {
        }

        /// <summary>The list asks before it removes an alert when the terminal's confirmations are on (the chart panel's ConfirmActions).</summary>
        extension(com.TalnoNor.Trading.util.Utils)
        {
            public static bool AskConfirmations => com.TalnoNor.Trading.util.Utils.isShowConfirms;
        }

        extension(global::AlertSettings.AlertSettingsBase settings)
        {
        }
    }
}
