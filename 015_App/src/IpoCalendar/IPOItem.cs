namespace IpoCalendar
{
    /// <summary>
    /// One entry of a weekday in the calendars' week table: the instrument's short name (the text
    /// the cell shows) and the exchange it lists on (what the exchange filter tests).
    /// </summary>
    public class IPOItem
    {
        public readonly string text;

        public readonly string exchange;

        public IPOItem(string text, string exchange)
        {
            this.text = text;
            this.exchange = exchange;
        }
    }
}
