using System.Collections.Generic;
using Charting4;

namespace App.Binding
{
	/// <summary>
	/// The settings form's chart period fields (type 58): the periods of the program's period list
	/// (ChartPeriods.DefaultPeriods) are offered by their names in the user's language (their "chart.tic.*" keys, the
	/// names the form also hides the second and range periods by), and a chosen name is turned back into its period.
	/// </summary>
	internal static partial class ValueConverter
	{
		public static object[] GetPeriodNames()
		{
			List<object> names = new List<object>();
			foreach (int period in ChartPeriods.DefaultPeriods.GetPeriods())
			{
				names.Add(GetPeriodName(period));
			}
			return names.ToArray();
		}

		public static string GetPeriodName(int period)
		{
			return global::Charting.Localization2.Translate(ChartPeriods.DefaultPeriods.GetPeriodNameKey(period));
		}

		/// <summary>The period whose name this is; a name of no period is kept as it is.</summary>
		public static object ToTimeFrame(string name)
		{
			foreach (int period in ChartPeriods.DefaultPeriods.GetPeriods())
			{
				if (GetPeriodName(period) == name)
				{
					return period;
				}
			}
			return name;
		}
	}
}
