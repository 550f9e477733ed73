namespace OrderEntry
{
    /// <summary>
    /// The quick stop-loss / take-profit selection a modify panel is opened with (from the
    /// positions' and orders' quick SL/TP commands: whether it is the quick path, and which of the
    /// two legs was picked), and whether the panel's change has gone out: the modify request marks
    /// it sent, after which the panel takes the order updates that follow as the result of its own
    /// change.
    /// </summary>
    public class QuickSlTpParams
    {
        private readonly bool isQuickSlTp;
        private readonly bool slSelected;
        private readonly bool tpSelected;
        private bool sent;

        public QuickSlTpParams()
        {
        }

        public QuickSlTpParams(bool isQuickSlTp, bool slSelected, bool tpSelected)
        {
            this.isQuickSlTp = isQuickSlTp;
            this.slSelected = slSelected;
            this.tpSelected = tpSelected;
        }

        public bool IsQuickSlTp() => isQuickSlTp;

        public bool IsSlSelected() => slSelected;

        public bool IsTpSelected() => tpSelected;

        public bool IsSent() => sent;

        /// <summary>The change this selection belongs to has been sent (OrderModifyRequest.SendAsync).</summary>
        public void MarkSent()
        {
            sent = true;
        }
    }
}
