/*
 * Gives script-facing date helpers that return each date part as a double, read either from the
 * current local time or from a script date value converted through Convert.DoubleToDateTime.
 */
using System;
using Convert = Runtime.ScriptSystem.Convert;
namespace DateEncoding
{
	internal abstract class DateFunctions
	{
		internal static double CurrentDateTime()
		{
			return Convert.DateToDouble(DateTime.Now);
		}
		
		internal static double CurrentDay()
		{
			return DateTime.Now.Day;
		}
		
		/// <summary>
		/// DayOfWeek counts Sunday as 0, so adding 1 numbers the days Sunday = 1 through Saturday =
		/// 7.
		/// </summary>
		internal static double CurrentDayOfWeek()
		{
			return ((byte)DateTime.Now.DayOfWeek + 1);
		}
		
		internal static double CurrentHour()
		{
			return DateTime.Now.Hour;
		}
		
		internal static double CurrentMinute()
		{
			return DateTime.Now.Minute;
		}
		
		internal static double CurrentMonth()
		{
			return DateTime.Now.Month;
		}
		
		internal static double CurrentSecond()
		{
			return DateTime.Now.Second;
		}
		
		internal static double CurrentYear()
		{
			return DateTime.Now.Year;
		}
		
		internal static double CurrentDayOfYear()
		{
			return DateTime.Now.DayOfYear;
		}
		
		internal static double DayOf(double datetime)
		{
			return Convert.DoubleToDateTime(datetime).Day;
		}
		
		internal static double DayOfWeekOf(double datetime)
		{
			// Uses the same Sunday = 1 through Saturday = 7 numbering as CurrentDayOfWeek.
			return ((byte)Convert.DoubleToDateTime(datetime).DayOfWeek + 1);
		}
		
		internal static double HourOf(double datetime)
		{
			return Convert.DoubleToDateTime(datetime).Hour;
		}
		
		internal static double MinuteOf(double datetime)
		{
			return Convert.DoubleToDateTime(datetime).Minute;
		}
		
		internal static double MonthOf(double datetime)
		{
			return Convert.DoubleToDateTime(datetime).Month;
		}
		
		internal static double SecondOf(double datetime)
		{
			return Convert.DoubleToDateTime(datetime).Second;
		}
		
		internal static double YearOf(double datetime)
		{
			return Convert.DoubleToDateTime(datetime).Year;
		}
		
		internal static double DayOfYearOf(double datetime)
		{
			return Convert.DoubleToDateTime(datetime).DayOfYear;
		}
		
		/// <summary>
		/// Returns the local time's ticks, counted in 100-nanosecond units, as a double.
		/// </summary>
		internal static double CurrentTicks()
		{
			return DateTime.Now.Ticks;
		}
		
		/// <summary>
		/// The class is abstract with only static members, so this constructor is never used to
		/// create an instance directly.
		/// </summary>
		protected DateFunctions()
		: base()
		{
		}
	}
}
