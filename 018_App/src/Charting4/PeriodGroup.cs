using System;

namespace Charting4
{
  /// <summary>
  /// The groups of chart periods a period list is built from (ChartPeriods): ticks (0), the
  /// intraday minutes (1 to 240), the day (1440), the week and month (10080, 43200) and the year
  /// (525960).
  /// </summary>
  [Flags]
  public enum PeriodGroup
  {
    None = 0,
    Ticks = 1,
    Intraday = 2,
    Hours = 4,
    Weeks = 8,
    Months = 16
  }
}
