namespace OrderEntry2
{
    /// <summary>
    /// Whether an order entry takes orders (Enabled) or is shown switched off (Disabled).
    /// </summary>
    public enum OrderEntryMode
    {
        Enabled,
        Disabled
    }
}
