namespace Resources
{
    /// <summary>Something that owns settings of its own (kept with the workspace).</summary>
    public interface ISettingsOwner
    {
    }
}
