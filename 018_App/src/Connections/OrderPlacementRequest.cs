/*
 * OrderPlacement request holding an order id, a symbol, a comment, a currency, a reference, a
 * RequestRoute, an ArrayList of legs and a day-order flag, all publicly settable. Only Rank starts
 * at a value other than its language default.
 */
using System.Collections;

namespace Connections
{
	public class OrderPlacementRequest : TerminalMessage
	{
		/// <summary>
		/// Starts at -1 rather than zero, so a rank never assigned can be told apart from rank 0.
		/// </summary>
		private int rank = -1;

		private string orderId;

		private string symbol;

		private string comment;

		private RequestRoute route;

		private string currency;

		private string reference;

		/// <summary>
		/// Untyped ArrayList, null until assigned; elements come back as object and need casting.
		/// </summary>
		private ArrayList legs;

		private bool isDayOrder;

		public override MessageType2 Code => MessageType2.OrderPlacement;

		public string OrderId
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

		public string Symbol
		{
			get
			{
				return symbol;
			}
			set
			{
				symbol = value;
			}
		}

		public string Comment
		{
			get
			{
				return comment;
			}
			set
			{
				comment = value;
			}
		}

		public int Rank
		{
			get
			{
				return rank;
			}
			set
			{
				rank = value;
			}
		}

		public RequestRoute Route
		{
			get
			{
				return route;
			}
			set
			{
				route = value;
			}
		}

		public string Currency
		{
			get
			{
				return currency;
			}
			set
			{
				currency = value;
			}
		}

		public string Reference
		{
			get
			{
				return reference;
			}
			set
			{
				reference = value;
			}
		}

		public ArrayList Legs
		{
			get
			{
				return legs;
			}
			set
			{
				legs = value;
			}
		}

		public bool IsDayOrder
		{
			get
			{
				return isDayOrder;
			}
			set
			{
				isDayOrder = value;
			}
		}
	}
}
