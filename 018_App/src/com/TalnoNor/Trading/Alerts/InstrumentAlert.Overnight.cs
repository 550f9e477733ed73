namespace com.TalnoNor.Trading.Alerts
{
    public partial class InstrumentAlert
    {
        /// <summary>
        /// The alert's own choice of executing outside trading hours: null while not chosen (the alert
        /// screen then shows the user's default). Kept with the alert and copied by Clone.
        /// </summary>
        public bool? IsAllowOTHTrading { get; set; }
    }
}
