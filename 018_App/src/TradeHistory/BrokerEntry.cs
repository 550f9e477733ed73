namespace TradeHistory
{
    /// <summary>
    /// One broker (market participant) of an exchange route: trades of the route carry the buyer's
    /// and the seller's broker id (BaseInterval.Brokers, high and low 16 bits), which index the
    /// route's broker list (DataCache2.GetBrokers).
    /// </summary>
    public class BrokerEntry
    {
        public BrokerEntry(int id, string name, string displayText = null)
        {
            Id = id;
            Name = name ?? string.Empty;
            DisplayText = string.IsNullOrEmpty(displayText) ? Name : displayText;
        }

        public int Id { get; }

        public string Name { get; }

        /// <summary>The text shown for the broker (its short name when the server sent none).</summary>
        public string DisplayText { get; }

        public override string ToString() => DisplayText;
    }
}
