/*
 * Holds shared string constants: two-decimal format patterns for arguments 0 and 1, error-code
 * prefixes, and an accepted-reply string.
 */
namespace CashPricing
{
    internal class TradeMessages
    {
		public const string PriceFormat = "{0:F2}";
		public const string SecondPriceFormat = "{1:F2}";

		public const string BidAskPriceFormat = "{0:F2}";

        public const string OrderNotExistsError = "ORDER_DOES_NOT_EXISTS_";
        public const string PositionNotOpenedError = "POSITION_WASNT_OPENED_";
        public const string VolumeNullError = "VOLUME_IS_NULL_";
        public const string NoQuotesError = "NO_QUOTES_";

        public const string AcceptedReply = "<accepted/>";
    }
}
