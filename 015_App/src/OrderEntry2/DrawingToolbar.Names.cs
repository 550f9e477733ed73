namespace OrderEntry2
{
	public partial class DrawingToolbar
	{
		/// <summary>
		/// Lays the tool buttons out again (the tool strip's own layout), as the chart panel asks when
		/// it refreshes its toolbars.
		/// </summary>
		public void UpdateLayout()
		{
			PerformLayout();
		}

		/// <summary>The chart's instrument (the chart panel hands it on each change; the drawings placed from the strip are for it).</summary>
		public Trading.Orders.IInstrument Instrument { get; private set; }

		/// <summary>The chart's account (handed on each change).</summary>
		public com.TalnoNor.Trading.cache.Account Account { get; private set; }

		public void SetInstrument(Trading.Orders.IInstrument instrument) { Instrument = instrument; }

		public void SetAccount(com.TalnoNor.Trading.cache.Account account) { Account = account; }

		/// <summary>The chart's scale mode (log / auto) is on: the chart panel's scale button state.</summary>
		public bool ScaleModeActive { get; set; }
	}
}
