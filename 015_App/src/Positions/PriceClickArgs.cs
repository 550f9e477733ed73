using System;

namespace Positions
{
	/// <summary>
	/// A price clicked in the market depth panel's bid or ask table (or the symbol's own price): the clicked price, the
	/// best price of the table it was clicked in, which table, and, for instruments whose order entry takes unspread
	/// prices, the clicked row's and the table's unspread prices. A price in the bids table stands for a buy, one in
	/// the asks table for a sell.
	/// </summary>
	public class PriceClickArgs : EventArgs
	{
		public enum ClickLocation
		{
			Bids,
			Asks
		}

		public enum ClickSide
		{
			Buy,
			Sell
		}

		public PriceClickArgs(double price)
		{
			SelectedPrice = price;
		}

		public double SelectedPrice { get; }

		/// <summary>The best price of the table the price was clicked in (the market the click is measured against).</summary>
		public double PrimaryValue { get; set; }

		public ClickLocation Location { get; set; }

		public ClickSide Side => Location == ClickLocation.Bids ? ClickSide.Buy : ClickSide.Sell;

		/// <summary>The clicked row's unspread price and the table's unspread best price.</summary>
		public double? UnspreadBid { get; set; }

		public double? UnspreadAsk { get; set; }
	}
}
