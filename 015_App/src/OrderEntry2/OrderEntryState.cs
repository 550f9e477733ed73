namespace OrderEntry2
{
    /// <summary>
    /// What the VWAP strip prices (its Settings, which the order entry fills): the entry's mode (a
    /// disabled entry shows no VWAP), the order price the limit kinds cap the book walk at (none
    /// while it is 0), whether the prices are real-time, the quantity and the side.
    /// </summary>
    public class OrderEntryState
    {
        public OrderEntryMode Mode { get; set; }

        public decimal Price { get; set; }

        public double? LimitPrice => Price > 0 ? (double)Price : (double?)null;

        public bool IsRealtime { get; set; }

        public decimal Quantity { get; set; }

        public bool IsSell { get; set; }
    }
}
