namespace OptionTrading
{
	// The chain row's fields under the readable names the option chain control reads them by.
	public partial class OptionExpDateItem
	{
		/// <summary>The strike of the row's option.</summary>
		public decimal StrikePrice => this.strike;

		/// <summary>The series version the strike belongs to.</summary>
		public string StrikeVersion => this.version;

		/// <summary>1 for a put, otherwise a call (as the row was made).</summary>
		public int PutCall => this.putCall;

		/// <summary>The row's state (WaitCellDefinition blanks its cells).</summary>
		public RowState State
		{
			get { return this.rowState; }
			set { this.rowState = value; }
		}
	}
}
