/*
 * Carries a trade call's message and order id; any non-empty message means an error.
 */
namespace TradeApi.Trading
{
	public sealed class TradeResult
	{
		private string id;
		public string Message { get; internal set; }

		public bool HasError => !string.IsNullOrEmpty(Message);

		public string Id
		{
			get => id;
			// Null, empty or "-1" ids are stored as empty.
			internal set => id = string.IsNullOrEmpty(value) || value == "-1" ? "" : value;
		}
	}
}
