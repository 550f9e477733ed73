namespace OrderEntry
{
    /// <summary>A panel part that follows the theme (the order entry); named only in its class list.</summary>
    public interface IThemedPanel
    {
    }
}
