namespace OrderEntry
{
    /// <summary>A panel part that follows the interface language (the order entry); named only in its class list.</summary>
    public interface ILocalizablePanel
    {
    }
}
