namespace Resources
{
    /// <summary>Something that is told when the settings bundle it is kept in is written or read.</summary>
    public interface IBundleSerializationCallback
    {
    }
}
