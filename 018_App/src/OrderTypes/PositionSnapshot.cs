/*
 * Plain record of one position's values at a date: account, instrument identifiers, side, comment,
 * order id, quantity, price and profit.
 */
using System;

namespace OrderTypes
{
	public class PositionSnapshot
	{
		public DateTime Date;

		public string Account;

		public string Symbol;

		public string Exchange;

		public string Currency;

		public string Isin;

		public string Side;

		public string Comment;

		public string OrderId;

		public double Quantity;

		public double Price;

		public double Profit;
	}
}
