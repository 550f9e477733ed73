namespace OrderEntry2
{
    /// <summary>
    /// A panel whose content folds away under its header (the order entry's collapsible blocks).
    /// Named in CollapsiblePanel's base list only; nothing calls the panel through it.
    /// </summary>
    public interface ICollapsible
    {
    }
}
