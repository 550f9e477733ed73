namespace Algorithms
{
    /// <summary>
    /// The exchanges' settings of the high / low lists: whether a symbol of a route and market is listed for the
    /// daily or the monthly list. No exchange settings come from this server, so the defaults hold: every
    /// symbol is listed daily, none monthly.
    /// </summary>
    public class ExchangeConfig
    {
        public bool IsExcluded(bool monthly, string symbolId, int routeId, string market)
        {
            return !monthly;
        }
    }
}
