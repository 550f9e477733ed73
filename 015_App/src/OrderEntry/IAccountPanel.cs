namespace OrderEntry
{
    /// <summary>A panel that works on a selected account (the order entry); named only in its class list.</summary>
    public interface IAccountPanel
    {
    }
}
