namespace App.Panels
{
    /// <summary>A panel whose settings are kept with the workspace.</summary>
    public interface ISettingsPersistable
    {
    }
}
