namespace OrderEntry
{
    /// <summary>A control that shows its own right-click menu (the order entry); named only in its class list.</summary>
    public interface IRightClickMenuContainer
    {
    }
}
