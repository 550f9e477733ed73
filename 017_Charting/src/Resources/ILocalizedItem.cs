namespace Resources
{
    /// <summary>An item whose text and tooltip are localization keys (RibbonCommand).</summary>
    public interface ILocalizedItem
    {
    }
}
