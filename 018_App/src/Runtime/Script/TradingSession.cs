/*
 * Wraps a cache TradingSession. The type, day period and subtype are copied at construction and
 * cast to this namespace's enums, so later changes to those values on the wrapped session are not
 * seen. Name, begin and end times and IsIntraday are read from the wrapped session on each call.
 */
using System;

namespace Runtime.Script
{
  [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
  public class TradingSession
  {
    private DayPeriod dayPeriod;
    private SessionType type;
    private SessionSubType subType;
    private com.TalnoNor.Trading.cache.TradingSession _session;

    public string Name => _session.Description;
    public TimeSpan GetBeginTime(DayOfWeek dayOfWeek, bool isShortedDay) => _session.GetBegin(dayOfWeek, isShortedDay);
    public TimeSpan GetEndTime(DayOfWeek dayOfWeek, bool isShortedDay) => _session.GetEnd(dayOfWeek, isShortedDay);
    public DayPeriod Period => dayPeriod;
    public SessionType Type => type;
    public SessionSubType SubType => subType;
    public bool IsIntraday => _session.isIntraday;
    internal com.TalnoNor.Trading.cache.TradingSession OriginalSession => _session;

    internal TradingSession(com.TalnoNor.Trading.cache.TradingSession session) {
			_session = session;
      type = (SessionType)session.MainType;
      dayPeriod = (DayPeriod)session.DayPeriod;
      subType = (SessionSubType)session.SubType;
    }

    public override string ToString() {
      // Without a wrapped session it falls back to object.ToString, which returns the type name.
      if (_session == null) return base.ToString();
      return _session.ToString();
    }
	}
}
