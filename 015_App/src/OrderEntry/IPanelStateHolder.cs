namespace OrderEntry
{
    /// <summary>A control that keeps its state with its panel (the order entry); named only in its class list.</summary>
    public interface IPanelStateHolder
    {
    }
}
