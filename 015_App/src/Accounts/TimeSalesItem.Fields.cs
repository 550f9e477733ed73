using System;
using System.Collections;
using System.Drawing;
using Positions;

namespace Accounts
{
	/// <summary>
	/// The state of a time-and-sales row: the trade it shows (set by its constructors), the sources of the
	/// bid/ask and of the buyer/seller, its colours, the time format and the listeners of the row.
	/// </summary>
	partial class TimeSalesItem
	{
		private string id;
		private IInstrument instrument;
		private DateTime time;
		private string action;
		private double price;
		private double size;
		private string exchange;
		private string annotation;
		private double ask;
		private double bid;
		private string askBidSize;
		private string askSource;
		private string bidSource;
		private string buyerSource;
		private string sellerSource;
		private int aggressorFlag;
		private TimeSalesItemType kind;
		private string timeFormat;
		private bool useSizePrecision;
		private int sizePrecision;
		private bool highlighted;
		private Color foreColor;
		private Color backColor;
		private ArrayList listeners;
		private string[] headerValues;

		/// <summary>Whether the row takes part in the tape; every constructor sets it.</summary>
		public bool Enabled { get; set; }

		// The row's values as the time-and-sales panel sets and reads them (hashed names, declared as called):
		// the time format, the trade's price and exchange, the buyer/seller sources, the lots display of the
		// size (shown with aoxr digits when aoxs is set) and the direction of the last bid/ask tick.
		internal string aoxo { get { return timeFormat; } set { timeFormat = value; } }
		internal double aoxp { get { return price; } }
		internal string aoxx { get { return exchange; } }
		internal string aoyg { get { return buyerSource; } set { buyerSource = value; } }
		internal string aoyh { get { return sellerSource; } set { sellerSource = value; } }
		internal LotsMode aoxq { get; set; }
		internal int aoxr { get { return sizePrecision; } set { sizePrecision = value; } }
		internal bool aoxs { get { return useSizePrecision; } set { useSizePrecision = value; } }
		internal Instruments2.PriceDirection aoxu { get; set; }
		internal Instruments2.PriceDirection aoxv { get; set; }
	}
}
