namespace OptionTrading
{
	// The chain row's fields under the readable names the option chain control reads them by.
	public partial class OptionExpDateItem
	{
		/// <summary>The row's expiry series (the option chain control reads its expiration day).</summary>
		public OrderTypes.ExpiryDate ExpDate => this.expDateSerieInfo;

		/// <summary>The strike of the row's option.</summary>
		public decimal StrikePrice => this.strike;

		/// <summary>The series version the strike belongs to.</summary>
		public string StrikeVersion => this.version;

		/// <summary>1 for a put, otherwise a call (as the row was made).</summary>
		public int PutCall => this.putCall;

		// The paper (simulated option order) on the row's option: its side, amount and product type show in
		// the row's position column; the option chain control sets and reads it as Paper.
		private global::Trading.Orders.PaperOrder akin;

		public global::Trading.Orders.PaperOrder Paper
		{
			get { return this.akin; }
			set { this.akin = value; }
		}

		/// <summary>The strike is tradable on this side (the option chain control sets it when it makes the row).</summary>
		public bool Enabled { get; set; }

		// The option's ticker on this side (set with Enabled); the row's Ticker column shows it.
		private string akip;

		public string OptionTicker
		{
			get { return this.akip; }
			set { this.akip = value; }
		}

		/// <summary>The row's state (WaitCellDefinition blanks its cells).</summary>
		public RowState State
		{
			get { return this.rowState; }
			set { this.rowState = value; }
		}
	}
}
