namespace OrderEntry
{
    /// <summary>A panel part refreshed on data updates (the order entry); named only in its class list.</summary>
    public interface UpdatablePanel
    {
    }
}
