namespace RssManagement
{
    /// <summary>The kind of a logged event.</summary>
    public enum EventCategory
    {
        Information,
        Warning,
        Error
    }
}
