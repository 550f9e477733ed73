namespace OrderEntry2
{
	/// <summary>
	/// The option analyzer's settings for its extra P/L lines: what they vary (LinesType), the common change (the
	/// day count in volatility mode, the volatility change in time mode), and per line whether it is shown and its
	/// shift (five lines).
	/// </summary>
	public class TradeSettings
	{
		public const int LineCount = 5;

		public LinesModel LinesType { get; set; }

		public double Change { get; set; }

		public bool[] ShowLines { get; private set; } = new bool[LineCount];

		public double[] LineShifts { get; private set; } = new double[LineCount];

		/// <summary>A copy whose line arrays can be changed without changing these.</summary>
		public TradeSettings Clone()
		{
			var copy = (TradeSettings)MemberwiseClone();
			copy.ShowLines = (bool[])ShowLines.Clone();
			copy.LineShifts = (double[])LineShifts.Clone();
			return copy;
		}
	}
}
