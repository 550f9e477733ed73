namespace UserSettings
{
    /// <summary>
    /// The terminal's own (not per-panel) settings the settings screen asks before it shows a category. Only the alerts
    /// switch is asked: alerts are allowed when the alert manager is enabled (its "screen.Alerts" key not hidden and the
    /// user holding FUNCTION_ALERTS).
    /// </summary>
    public class GuiInternalSettings
    {
        private static readonly GuiInternalSettings current = new GuiInternalSettings();

        public static GuiInternalSettings Current2()
        {
            return current;
        }

        public bool IsAlertsAllowed()
        {
            return AlertManagement.AlertManager.Instance.IsEnabled;
        }
    }
}
