namespace OrderEntry2
{
    /// <summary>
    /// How an order entry's SL/TP control takes its legs: as the user's setting says (Default),
    /// always as prices or always as offsets; DISABLED for an entry without SL/TP, OpenPosition for
    /// the SL/TP of an open position being modified, PoinLot for the chart's order entry. The
    /// control itself switches only on Default, Price and Offset.
    /// </summary>
    public enum SltpMode
    {
        Default,
        Price,
        Offset,
        DISABLED,
        OpenPosition,
        PoinLot
    }
}
