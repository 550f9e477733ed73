namespace Core2
{
	/// <summary>
	/// A number shown with the decimals the caller counted for it and group separators
	/// (Charting.NumberFormatter.GetAdaptiveStringNumber), under the name the instrument details panel formats swaps by.
	/// </summary>
	public static class NumberFormatter
	{
		public static string DoubleToFormattedString(double value, int decimals)
		{
			return global::Charting.NumberFormatter.GetAdaptiveStringNumber(value, decimals);
		}
	}
}
