/*
 * Trade message with three settable properties: a Charting3.HistoryRequest exposed as Side, a long
 * OrderId and a ReloadHistoryId exposed as Fill.
 */
using Trading.History;

namespace Connections
{
	public class TradeMessage2 : TerminalMessage
	{
		private Charting3.HistoryRequest side;

		/// <summary>
		/// Plain long, so an unset order id reads as 0.
		/// </summary>
		private long orderId;

		private ReloadHistoryId fill;

		public override MessageType2 Code => MessageType2.Trade;

		public Charting3.HistoryRequest Side
		{
			get
			{
				return side;
			}
			set
			{
				side = value;
			}
		}

		public long OrderId
		{
			get
			{
				return orderId;
			}
			set
			{
				orderId = value;
			}
		}

		public ReloadHistoryId Fill
		{
			get
			{
				return fill;
			}
			set
			{
				fill = value;
			}
		}

		public TradeMessage2()
		{
		}
	}
}
