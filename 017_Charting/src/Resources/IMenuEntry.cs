namespace Resources
{
    /// <summary>A command that can stand in a menu (RibbonCommand).</summary>
    public interface IMenuEntry
    {
    }
}
