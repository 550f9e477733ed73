namespace App.Alerts
{
    /// <summary>
    /// The alert settings' members under the names the alert rows call them.
    /// </summary>
    public static class InstrumentAlertSettingsNames
    {
        /// <summary>The value the alert watches (price, volume ...): the settings' alert type.</summary>
        public static com.TalnoNor.Trading.Alerts.AlertType GetVarType(this AlertSettings.InstrumentAlertSettings settings)
        {
            return settings.GetAlertType();
        }
    }
}
