using TradeHistory;

namespace Charting
{
	/// <summary>
	/// A connection the code holds on to by role (AppContext.MainConnection); Value is its data
	/// manager as it is now.
	/// </summary>
	public class ConnectionReference
	{
		public static readonly ConnectionReference Main = new ConnectionReference();

		private ConnectionReference()
		{
		}

		public TradingDataManager Value
		{
			get
			{
				return TradeApplication.Instance?.TradeManager;
			}
		}
	}
}
