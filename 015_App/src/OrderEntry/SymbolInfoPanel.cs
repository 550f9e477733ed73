namespace OrderEntry
{
	/// <summary>The order entry's instrument line: the chosen instrument's description (none without one).</summary>
	public class SymbolInfoPanel : OrderInfoStrip
	{
		private Trading.Orders.IInstrument symbol;

		public Trading.Orders.IInstrument Symbol
		{
			get { return symbol; }
			set
			{
				symbol = value;
				InfoText = value?.Description;
			}
		}
	}
}
