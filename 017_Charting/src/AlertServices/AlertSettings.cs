namespace AlertServices
{
    /// <summary>
    /// The settings the chart's add-alert button gives the alerts it creates (notification,
    /// importance, what happens after the alert fires): the program's alert settings page,
    /// shown among the button's properties.
    /// </summary>
    public class AlertSettings : global::AlertSettings.AlertSettingsBase
    {
    }
}
