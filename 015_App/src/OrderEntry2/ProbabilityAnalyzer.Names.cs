namespace OrderEntry2
{
	/// <summary>
	/// The analyzer's calculation type and its number of days as the option trader's analyzer
	/// panel reads and sets them.
	/// </summary>
	public partial class ProbabilityAnalyzer
	{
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
