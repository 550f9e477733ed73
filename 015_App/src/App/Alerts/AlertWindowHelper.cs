using System.Windows.Forms;
using com.TalnoNor.Trading.Alerts;

namespace App.Alerts
{
    /// <summary>
    /// Opens the alert editor (AlertScreen) for the alerts list and tells whether one is open.
    /// </summary>
    internal static class AlertWindowHelper
    {
        /// <summary>An alert editor is open.</summary>
        public static bool IsEditorOpen => AlertScreen.IsOpen;
    }
}
