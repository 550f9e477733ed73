namespace OrderEntry
{
    /// <summary>A panel whose settings are saved with the workspace (the order entry); named only in its class list.</summary>
    public interface ISettingsPanel
    {
    }
}
