namespace QuickTableControls
{
    /// <summary>A control whose settings show in the settings dialog of its panel.</summary>
    public interface ISettingsProvider
    {
    }
}
