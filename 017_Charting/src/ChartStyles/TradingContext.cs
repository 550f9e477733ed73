namespace ChartStyles
{
    /// <summary>
    /// The values of a trading action on the chart: the price it was dragged or clicked to, the
    /// order a quick trade places, whether to square up, whether trading outside the session is
    /// allowed, and what to call once the action succeeded or was cancelled. The chart's parts
    /// set them under several names.
    /// </summary>
    public class TradingContext
    {
        public double NewPrice { get; set; }

        public Charting.QuickOrderTicket QuickTradeConfig { get; set; }

        /// <summary>The order the panel's order entry places or fills in (a prepared bracket order, a quick trade).</summary>
        public Instruments2.OrderParameters Order { get; set; }

        /// <summary>The orders or positions a group request acts on (close these positions, cancel these orders).</summary>
        public System.Collections.IEnumerable Items { get; set; }

        /// <summary>The stop loss being set is a trailing stop.</summary>
        public bool IsTrailingStop { get; set; }

        /// <summary>Trading outside the session for the order: null leaves the order's own setting.</summary>
        public bool? AllowOtherTrading { get; set; }

        public bool SquareUp { get; set; }
        public bool AllowOvernightTrading { get; set; }

        public UpdateCallback OnComplete { get; set; }
        /// <summary>
        /// The step to take once the request has gone through (move the line or cell to its new price), kept apart
        /// from OnComplete, which ends the drag whatever the answer: a caller may set both.
        /// </summary>
        public UpdateCallback OnSuccess { get; set; }

        public UpdateCallback OnCancel { get; set; }

        /// <summary>
        /// The order entry's names of the two callbacks: ActionFinished when the request has been handled (OnSuccess,
        /// then OnComplete: the chart updates and ends its drag), SetInErrorFlag when the reply holds an error.
        /// </summary>
        public System.Action ActionFinished
        {
            get
            {
                UpdateCallback finished = OnSuccess + OnComplete;
                return finished == null ? null : new System.Action(finished);
            }
            set => OnComplete = value == null ? null : new UpdateCallback(value);
        }

        public System.Action SetInErrorFlag
        {
            get => OnCancel == null ? null : new System.Action(OnCancel);
            set => OnCancel = value == null ? null : new UpdateCallback(value);
        }
    }
}
