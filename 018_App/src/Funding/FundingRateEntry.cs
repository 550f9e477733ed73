/*
 * Pairs a lookup key with the markup stored under it.
 */
using Trading.Orders;

namespace Funding
{
    public class FundingRateEntry
    {
        public FundingRateKey Key;

        public MarkupData Markup;
    }
}
