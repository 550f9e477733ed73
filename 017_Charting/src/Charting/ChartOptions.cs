namespace Charting
{
    /// <summary>The chart's options the back tester and the read-only panels set: whether the chart follows the instrument its symbol box selects (on unless cleared), and its simple mode.</summary>
    public class ChartOptions
    {
        public bool UseSelectedInstrument { get; set; } = true;

        /// <summary>The chart shows only its bars, as a read-only panel sets it (held with the options; off unless set).</summary>
        public bool SimpleMode { get; set; }

        /// <summary>The chart's trading actions open the order ticket instead of placing the order at once (off unless set).</summary>
        public bool UseOrderTicket { get; set; }
    }
}
