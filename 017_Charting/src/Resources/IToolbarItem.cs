namespace Resources
{
    /// <summary>A command that can stand on a toolbar as a button (RibbonCommand).</summary>
    public interface IToolbarItem
    {
    }
}
