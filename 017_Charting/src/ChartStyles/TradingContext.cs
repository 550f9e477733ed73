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
        public double Price { get => NewPrice; set => NewPrice = value; }
        public double point { get => NewPrice; set => NewPrice = value; }

        public Charting.QuickOrderTicket QuickTradeConfig { get; set; }
        public Charting.QuickOrderTicket OrderParams { get => QuickTradeConfig; set => QuickTradeConfig = value; }

        public bool SquareUp { get; set; }
        public bool AllowOvernightTrading { get; set; }

        public UpdateCallback OnComplete { get; set; }
        public UpdateCallback CompleteCallback { get => OnComplete; set => OnComplete = value; }
        public UpdateCallback OnSuccess { get => OnComplete; set => OnComplete = value; }

        public UpdateCallback OnCancel { get; set; }
        public UpdateCallback CancelCallback { get => OnCancel; set => OnCancel = value; }
        public UpdateCallback OnFailure { get => OnCancel; set => OnCancel = value; }
    }
}
