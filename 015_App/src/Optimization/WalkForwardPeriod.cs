using System;

namespace Optimization
{
	/// <summary>
	/// Класс для работы с временными периодами тестирования и оптимизации
	/// </summary>
	internal class WalkForwardPeriod
	{
		/// <summary>
		/// дата начала тестчирования
		/// </summary>
		internal readonly DateTime InSampleStart;

		/// <summary>
		/// дата в ыконца тестирования
		/// </summary>
		internal readonly DateTime InSampleEnd;

		/// <summary>
		/// дата въхода на ООС данных
		/// </summary>
		internal readonly DateTime OutSampleStart;

		/// <summary>
		/// дата выхода на ООС данных
		/// </summary>
		internal readonly DateTime OutSampleEnd;
 
		/// <summary>
		/// The out-of-sample start is passed separately, but BuildPeriods always passes the
		/// in-sample end for it, so the two windows touch.
		/// </summary>
		internal WalkForwardPeriod(DateTime start, DateTime end, DateTime start2, DateTime end2)
		{
			InSampleStart = start;
			InSampleEnd = end;
			OutSampleStart = start2;
			OutSampleEnd = end2;
		}
 
		public override string ToString()
		{
			// Only the in-sample start keeps its time of day before formatting; the three other
			// dates are cut to midnight first.
			return string.Format("In '{0}' - '{1}', Out '{2}' - '{3}'", InSampleStart.ToShortDateString(), InSampleEnd.Date.ToShortDateString(), OutSampleStart.Date.ToShortDateString(), OutSampleEnd.Date.ToShortDateString());
		}
	}
}
