/*
 * OrderAmend request with a quantity, a decimal limit price, client and exchange order ids, an
 * optional expiry in seconds and a note, all settable after the parameterless constructor.
 */
namespace Connections
{
	public class OrderAmendRequest : TerminalMessage
	{
		private int quantity;
		/// <summary>
		/// decimal keeps prices such as 0.1 exact, which double cannot represent.
		/// </summary>
		private decimal limitPrice;
		private string clientOrderId;
		/// <summary>
		/// Nullable, so leaving it unset differs from an expiry of zero seconds.
		/// </summary>
		private int? expireSeconds;
		private string exchangeOrderId;
		private string note;
		public override MessageType2 Code => MessageType2.OrderAmend;

		public int Quantity
		{
			get
			{
				return quantity;
			}
			set
			{
				quantity = value;
			}
		}

		public decimal LimitPrice
		{
			get
			{
				return limitPrice;
			}
			set
			{
				limitPrice = value;
			}
		}

		public string ClientOrderId
		{
			get
			{
				return clientOrderId;
			}
			set
			{
				clientOrderId = value;
			}
		}

		public int? ExpireSeconds
		{
			get
			{
				return expireSeconds;
			}
			set
			{
				expireSeconds = value;
			}
		}

		public string ExchangeOrderId
		{
			get
			{
				return exchangeOrderId;
			}
			set
			{
				exchangeOrderId = value;
			}
		}

		public string Note
		{
			get
			{
				return note;
			}
			set
			{
				note = value;
			}
		}

		public OrderAmendRequest()
		{
		}
	}
}
