namespace OrderEntry
{
    /// <summary>A control whose selection other panels can follow (the order entry); named only in its class list.</summary>
    public interface ISelectionSource
    {
    }
}
