namespace Resources
{
    /// <summary>Something whose settings are kept with the workspace.</summary>
    public interface ISettingsHolder
    {
    }
}
