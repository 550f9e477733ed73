namespace RssManagement
{
    /// <summary>The kind of a logged event.</summary>
    public enum EventCategory
    {
        Information,
        Warning,
        Error,
        // A trading action of the user (the scalper's "cancel all orders after close position").
        Trading
    }
}
