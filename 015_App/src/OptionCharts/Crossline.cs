namespace OptionCharts
{
	/// <summary>A vertical line of the analyzer's range at a price (Data), with a text shown beside its price.</summary>
	public class Crossline
	{
		public double Data { get; set; }

		public string AdditionalText { get; set; } = string.Empty;
	}
}
