using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace TradeHistory
{
	/// <summary>
	/// The time zone the server names by id: a system zone id ("Europe/London", "GMT Standard
	/// Time"), or a fixed offset written "GMT+3", "UTC-05:30". Null when the id is neither.
	/// </summary>
	public static class TimeZoneConverter
	{
		private static readonly Regex OffsetPattern = new Regex(@"^(?:GMT|UTC)\s*([+-])(\d{1,2})(?::?(\d{2}))?$", RegexOptions.IgnoreCase);

		public static TimeZoneInfo GetTimeZone(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return null;
			}
			if (id.Equals("GMT", StringComparison.OrdinalIgnoreCase) || id.Equals("UTC", StringComparison.OrdinalIgnoreCase))
			{
				return TimeZoneInfo.Utc;
			}
			Match match = OffsetPattern.Match(id.Trim());
			if (match.Success)
			{
				int hours = int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture);
				int minutes = match.Groups[3].Success ? int.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture) : 0;
				TimeSpan offset = new TimeSpan(hours, minutes, 0);
				if (match.Groups[1].Value == "-")
				{
					offset = offset.Negate();
				}
				return TimeZoneInfo.CreateCustomTimeZone(id, offset, id, id);
			}
			try
			{
				return TimeZoneInfo.FindSystemTimeZoneById(id);
			}
			catch (TimeZoneNotFoundException)
			{
				return null;
			}
			catch (InvalidTimeZoneException)
			{
				return null;
			}
		}
	}
}
