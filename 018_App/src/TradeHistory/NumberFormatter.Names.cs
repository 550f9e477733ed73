namespace TradeHistory
{
	public partial class NumberFormatter
	{
		/// <summary>An amount (or a percentage figure) as text (= FormatNumber).</summary>
		public string AmountFormat(double f)
		{
			return FormatNumber(f);
		}
	}
}
