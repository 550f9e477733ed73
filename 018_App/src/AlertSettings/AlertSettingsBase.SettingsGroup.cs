namespace AlertSettings
{
    /// <summary>
    /// The alert settings as a settings group of the alerts screen's button bar (their Properties and their
    /// callBack), kept in a piece of its own so the settings class does not hang on the screen's interface.
    /// </summary>
    public partial class AlertSettingsBase : AppPaths.ISettingsGroup
    {
    }
}
