namespace Telemetry
{
    /// <summary>
    /// The snapshot of the user's general settings that the terminal reports once per installation:
    /// whether it was sent (program.ini IsSendedGeneralSettingsSnapshot) and the id of this installation
    /// (program.ini AppInstallId) it is reported under.
    /// </summary>
    public static class SettingsSnapshot
    {
        public static bool isSent;

        public static string AppInstallId { get; set; }
    }
}
