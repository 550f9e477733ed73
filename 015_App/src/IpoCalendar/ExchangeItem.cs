namespace IpoCalendar
{
    /// <summary>
    /// One exchange of the calendars' exchange filter: its name and the region (or product
    /// category) it is listed under.
    /// </summary>
    public class ExchangeItem
    {
        public ExchangeItem(string exchange, string region)
        {
            Exchange = exchange;
            Region = region;
        }

        public string Exchange { get; }

        public string Region { get; }
    }
}
