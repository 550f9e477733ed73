namespace OrderEntry
{
    /// <summary>A control an instrument can be handed to (the order entry); named only in its class list.</summary>
    public interface IInstrumentSettable
    {
    }
}
