namespace ChartStyles
{
    /// <summary>
    /// An alert line dragged to a new price, and what to call once the alert is modified.
    /// </summary>
    public class AlertMoveArgs
    {
        public double Price { get; set; }
        public UpdateCallback CallBack { get; set; }
    }
}
