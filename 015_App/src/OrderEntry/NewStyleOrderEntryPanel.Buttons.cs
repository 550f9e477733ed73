namespace OrderEntry
{
    /// <summary>
    /// Which of the order entry's position and order action buttons its layout shows (close and
    /// reverse the position, cancel the bids, the asks or all orders); the hosts that embed it (the
    /// scalper) store and restore them with their own settings.
    /// </summary>
    public partial class NewStyleOrderEntryPanel
    {
        protected bool showClosePositionsButton;
        protected bool showReversePositionsButton;
        protected bool showCancelBidsButton;
        protected bool showCancelAsksButton;
        protected bool showCancelAllButton;

        public bool ClosePosButtonVisible
        {
            get { return showClosePositionsButton; }
            set { showClosePositionsButton = value; }
        }

        public bool ReversePosButtonVisible
        {
            get { return showReversePositionsButton; }
            set { showReversePositionsButton = value; }
        }

        public bool CancelBidsButtonVisible
        {
            get { return showCancelBidsButton; }
            set { showCancelBidsButton = value; }
        }

        public bool CancelAsksButtonVisible
        {
            get { return showCancelAsksButton; }
            set { showCancelAsksButton = value; }
        }

        public bool CancelAllButtonVisible
        {
            get { return showCancelAllButton; }
            set { showCancelAllButton = value; }
        }

        // The chart's names for the same switches (its OE_ClosePos ... OE_CancelAll settings).
        public bool ClosePos { get { return ClosePosButtonVisible; } set { ClosePosButtonVisible = value; } }
        public bool ReversePos { get { return ReversePosButtonVisible; } set { ReversePosButtonVisible = value; } }
        public bool CancelBids { get { return CancelBidsButtonVisible; } set { CancelBidsButtonVisible = value; } }
        public bool CancelAsks { get { return CancelAsksButtonVisible; } set { CancelAsksButtonVisible = value; } }
        public bool CancelAll { get { return CancelAllButtonVisible; } set { CancelAllButtonVisible = value; } }
    }
}
