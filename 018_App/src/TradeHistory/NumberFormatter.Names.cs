namespace TradeHistory
{
	public partial class NumberFormatter
	{
		/// <summary>An amount (or a percentage figure) as text (= FormatNumber).</summary>
		public string AmountFormat(double f)
		{
			return FormatNumber(f);
		}

		/// <summary>A volume as a whole number with group separators (= FormatLong).</summary>
		public string FormatVolume(long volume) => FormatLong(volume);

		/// <summary>A price as a plain number (no instrument to take the precision from): = FormatNumber.</summary>
		public string FormatPrice(double price) => FormatNumber(price);

		/// <summary>The decimals of numbers (= SetDecimals) and of amounts written as money (the same decimals: one format here).</summary>
		public void SetNumberDecimalDigits(int digits) => SetDecimals(digits);

		public void SetCurrencyDecimalDigits(int digits) => SetDecimals(digits);

		/// <summary>The currency exposure's names: the decimals (SetPoint and SetDigits both set them) and a number as text (= FormatNumber).</summary>
		public void SetPoint(int point) => SetDecimals(point);

		public void SetDigits(int digits) => SetDecimals(digits);

		public string Format(double value) => FormatNumber(value);
	}
}
