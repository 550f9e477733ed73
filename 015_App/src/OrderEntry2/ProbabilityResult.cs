namespace OrderEntry2
{
	/// <summary>
	/// The outcome of a probability simulation: the share of simulated paths that hit the lower
	/// level (or the one level), and for two-level scenarios the share that hit the upper level.
	/// </summary>
	public class ProbabilityResult
	{
		public ProbabilityResult(double probability)
		{
			LowerLimit = probability;
		}

		public ProbabilityResult(double lowerProbability, double upperProbability)
		{
			LowerLimit = lowerProbability;
			UpperLimit = upperProbability;
		}

		public double? LowerLimit { get; }

		public double? UpperLimit { get; }
	}
}
