namespace Resources
{
    /// <summary>A window whose settings the settings screen edits (the panels).</summary>
    public interface ISettingsSource
    {
    }
}
