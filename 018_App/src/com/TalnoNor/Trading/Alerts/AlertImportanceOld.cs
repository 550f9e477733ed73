namespace com.TalnoNor.Trading.Alerts
{
    /// <summary>
    /// The importance of an alert in the old local alerts file (alerts.dat, before alerts were
    /// kept on the server); AlertManager.LoadAlertsAsync maps it to AlertImportance.
    /// </summary>
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum AlertImportanceOld
    {
        Low = 0,
        Medium = 1,
        High = 2,
        VeryHigh = 3
    }
}
