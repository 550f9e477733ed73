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
    }
}
