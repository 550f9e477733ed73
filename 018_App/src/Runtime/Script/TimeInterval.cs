namespace Runtime.Script;

using System;
using System.Reflection;

/// <summary>
/// Интервал времени в пределах суток
/// </summary>
[Obfuscation(Exclude = true, ApplyToMembers = true)]
public class TimeInterval
{
    /// <summary>
    /// Начало интервала
    /// </summary>
    public TimeSpan From { get; set; }

    /// <summary>
    /// Конец интервала
    /// </summary>
    public TimeSpan To { get; set; }

    /// <summary>
    /// Интервал на все сутки
    /// </summary>
    public TimeInterval()
    {
        // The default covers the full day from 00:00 up to 24:00; To is one whole day, not
        // 23:59:59.
        From = new TimeSpan(0, 0, 0);
        To   = TimeSpan.FromDays(1d);
    }

    /// <summary>
    /// Интервал с заданными границами
    /// </summary>
    /// <param name="from">Начало интервала</param>
    /// <param name="to">Конец интервала</param>
    public TimeInterval(TimeSpan from, TimeSpan to)
    {
        // The bounds are not checked, so From may be later than To.
        From = from;
        To   = to;
    }
}
