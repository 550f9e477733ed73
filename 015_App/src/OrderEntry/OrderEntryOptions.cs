namespace OrderEntry
{
    /// <summary>
    /// The order entry's per-order options: the care-order flags (a care order, care on the buy
    /// side, care on the sell side), which the entry clears when care mode is switched off, and
    /// whether the entry places its orders without its confirmation and without the risk warning
    /// (IsSkipConfirmation / IsSkipRiskWarning, set by the panels that embed the entry).
    /// </summary>
    public class OrderEntryOptions
    {
        public bool IsCareChecked { get; set; }

        public bool IsCareBuyChecked { get; set; }

        public bool IsCareSellChecked { get; set; }

        public bool SkipConfirmation { get; set; }

        public bool SkipRiskWarning { get; set; }
    }
}
