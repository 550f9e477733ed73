namespace OrderEntry
{
    /// <summary>A control that handles its combo boxes' events (the order entry); named only in its class list.</summary>
    public interface IAdvancedComboBoxEventsHandler
    {
    }
}
