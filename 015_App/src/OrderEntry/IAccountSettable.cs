namespace OrderEntry
{
    /// <summary>A control an account can be handed to (the order entry); named only in its class list.</summary>
    public interface IAccountSettable
    {
    }
}
