/*
 * Keeps a condition's value as text and, after Parse, as lowercase text plus double, int, long and
 * date forms.
 */
using System;
using com.TalnoNor.Trading.util;

namespace OrderTypes
{
	public class ConditionValue
	{
		public string Text = string.Empty;

		public double DoubleValue;

		public int IntValue;

		public long LongValue;

		public DateTime DateValue;

		public object Tag;

		public void Parse()
		{
			try
			{
				if (!string.IsNullOrEmpty(Text))
				{
					Text = Text.ToLower();
				}
				if (!string.IsNullOrEmpty(Text))
				{
					DoubleValue = Utils.ParseNumber(Text);
				}
				else
				{
					DoubleValue = 0.0;
				}
				if (!string.IsNullOrEmpty(Text))
				{
					// A failed TryParse, as for "abc", leaves 0; if ParseNumber throws, this and
					// the later fields keep their previous values.
					int.TryParse(Text, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CurrentCulture, out IntValue);
				}
				else
				{
					IntValue = 0;
				}
				if (!string.IsNullOrEmpty(Text))
				{
					long.TryParse(Text, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CurrentCulture, out LongValue);
				}
				else
				{
					LongValue = 0L;
				}
				// Also runs on empty text, giving DateTime.MinValue.
				DateTime.TryParse(Text, out DateValue);
			}
			catch
			{
			}
		}

		public override string ToString()
		{
			return Text;
		}
	}
}
