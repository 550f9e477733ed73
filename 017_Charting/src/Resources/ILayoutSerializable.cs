namespace Resources
{
    /// <summary>A control whose layout is kept with the workspace.</summary>
    public interface ILayoutSerializable
    {
    }
}
