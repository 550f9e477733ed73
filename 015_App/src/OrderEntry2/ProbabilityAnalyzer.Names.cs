namespace OrderEntry2
{
	/// <summary>
	/// The analyzer's calculation type and its number of days as the option trader's analyzer
	/// panel reads and sets them.
	/// </summary>
	public partial class ProbabilityAnalyzer
	{
		/// <summary>The price the simulated paths start from (the analyzer's current price): the option chart's base price.</summary>
		public double BasePrice
		{
			get { return currentPrice; }
			set { currentPrice = value; }
		}

		public com.TalnoNor.Trading.util.ProbabilityCalculationType ProbabilityType
		{
			get { return calculationType; }
			set { calculationType = value; }
		}

		public int CalculationDays
		{
			get { return days; }
			set { days = value; }
		}
	}
}
