/*
 * Keeps one shared PtaxCache alive while at least one indicator is attached, and pushes computed
 * level lines into every attached indicator. The first AttachIndicator creates the cache and
 * subscribes to its two events. ScriptUpdateDataPoints makes the cache recompute, and
 * ScriptDataUpdated marks the data ready and pushes lines to each indicator. Detaching the last
 * indicator unsubscribes and disposes the cache, so a later attach starts again from scratch. An
 * indicator attached after data is ready receives its lines at once.
 */
namespace JalleTor;

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;

using com.TalnoNor.Trading.cache;
using fk;
using OrderTypes;
using Runtime.Script;

/// <summary>
/// Класс для расчета и обновления данных МИ
/// </summary>
[Obfuscation(Exclude = true, ApplyToMembers = false)]
public class JalleTorsCache
{
    /// <summary>
    /// AttachIndicator and DetachIndicator lock on this object while changing the list and creating
    /// or tearing down the cache.
    /// </summary>
    private static object traderIndicatorsLockObj = new object();
    
    private static PtaxCache                      ptaxData = null;
    /// <summary>
    /// This becomes true after the first ScriptDataUpdated and is cleared on teardown.
    /// AttachIndicator uses it to decide whether a newcomer can be filled immediately.
    /// </summary>
    private static bool                           initialized = false;
    private static List<IQuaneLioIndicator>   indicators = new List<IQuaneLioIndicator>();

    /// <summary>
    /// Конструктор
    /// </summary>
    private JalleTorsCache() {}
    
    /// <summary>
    /// Инициализация и подключение к данным МИ
    /// </summary>
    private static void InitDataIndicators()
    {
        // Any earlier cache is released before a new one replaces it. With no cache, this does
        // nothing.
        DeinitDataIndicators();
        
        ptaxData = new PtaxCache();
        
        // Handlers are attached before Init, so any event Init raises already reaches them.
        ptaxData.ScriptUpdateDataPoints += UpdateIndicatorData;
        ptaxData.ScriptDataUpdated      += OnScriptDataUpdated;
        
        ptaxData.Init();
    }
    
    /// <summary>
    /// Деинициализация (отмена подписки, уничтожение объектов и прочее)
    /// </summary>
    private static void DeinitDataIndicators()
    {
        if(ptaxData != null)
        {
            ptaxData.Deinit();
            ptaxData.ScriptUpdateDataPoints -= UpdateIndicatorData;
            ptaxData.ScriptDataUpdated      -= OnScriptDataUpdated;
            ptaxData.Dispose();
            
            ptaxData = null;
            // Clearing the flag makes a later attach wait for fresh data before pushing lines.
            initialized = false;
        }
    }
    
    /// <summary>
    /// Обработка поступления новых данных
    /// </summary>
    /// <param name="pTAXData">Новые данные</param>
    private static void UpdateIndicatorData(List<PtaxDataItem> pTAXData)
    {
        // The list argument is not used; recomputation is left to the cache itself. Once the cache
        // is gone, the handler does nothing.
        if(ptaxData != null)
            ptaxData.UpdateIndicatorData();
    }

    /// <summary>
    /// Событие по обновлению данных точек
    /// </summary>
    private static void OnScriptDataUpdated()
    {
        initialized = true;

        foreach(var i in indicators)
            OnPoints(i);
    }

    private static void OnPoints(IQuaneLioIndicator indicator)
    {
        // The keys are sorted so the latest two dates serve as today and the previous day. For
        // example, days d1 < d2 < d3 give today d3 and previous d2. With fewer than two dates,
        // nothing is pushed and the indicator is not refreshed.
        List<DateTime> dates = ptaxData.dataToday.Keys.ToList();
        dates.Sort();
        
        if(dates.Count >= 2)
        {
            DateTime todayKey = dates[dates.Count-1];
            DateTime prevKey  = dates[dates.Count-2];
            
            Dictionary<PTAXData.PointType, PtaxPoint> todayPoints = ptaxData.dataToday[todayKey];
            Dictionary<PTAXData.PointType, PtaxPoint> prevPoints  = ptaxData.dataToday[prevKey];

            // An instrument is found only for a CSharpIndicator with a script cache. Otherwise
            // null is passed on to the price rounding.
            IInstrument instrument = null;
            
            if(indicator is CSharpIndicator)
                instrument = ((CSharpIndicator)indicator).ScriptCache?.Instrument;

            var todayData = GetOffsetPoints(todayKey, todayPoints, instrument);
            var prevData  = GetOffsetPoints(prevKey, prevPoints, instrument);
            
            indicator.UpdateLine(QuaneLioLineType.P1, todayData.p1);
            indicator.UpdateLine(QuaneLioLineType.P2, todayData.p2);
            indicator.UpdateLine(QuaneLioLineType.P3, todayData.p3);
            indicator.UpdateLine(QuaneLioLineType.P4, todayData.p4);
            indicator.UpdateLine(QuaneLioLineType.PTAXFutCurrent, todayData.ptax);
            
            indicator.UpdateLine(QuaneLioLineType.MaxPrev, prevData.max);
            indicator.UpdateLine(QuaneLioLineType.MinPrev, prevData.min);
            indicator.UpdateLine(QuaneLioLineType.PTAXFutPrev, prevData.ptax);
            
            indicator.Refresh();
        }
    }

    /// <summary>
    /// A point's value includes its offset when the cache has one that is not NaN, and only offset
    /// values are rounded. P5 is excluded from P1–P4, max and min. ptax comes from the raw P5 when
    /// no point had an offset. Otherwise it is the cache's stored PTAX, or the average of the
    /// offset values. For example, P1 10 with offset +0.5, P2 12 without and P3 9 with offset -1
    /// give 10.5, 12 and 8. Max is then 12 unrounded, min is 8 rounded, and the fallback ptax is
    /// 18.5/2 = 9.25.
    /// </summary>
    private static (double max, double min, double ptax, double p1, double p2, double p3, double p4) GetOffsetPoints(DateTime date, Dictionary<PTAXData.PointType, PtaxPoint> points, IInstrument instrument)
    {
        (double max, double min, double ptax, double p1, double p2, double p3, double p4) ret = default((double max, double min, double ptax, double p1, double p2, double p3, double p4));

        // max starts at 0, so when every value is negative max stays 0. min starts at MaxValue and
        // becomes 0 when no point was counted.
        double max = 0, min = double.MaxValue, sum = 0, cnt = 0;
        bool isMaxOffset = false, isMinOffset = false;
        
        bool isP5Data = true;
        double p5;

        foreach(var pt in points)
        {
            var hasOffset = ptaxData.GetOffset(date, pt.Key);
            bool isOffset = hasOffset.HasValue && !Double.IsNaN(hasOffset.Value);
            
            double pv = isOffset ? hasOffset.Value + pt.Value.PointValue : pt.Value.PointValue;
            
            if(pt.Key == PTAXData.PointType.P5)
                continue;
            
            double cv = isOffset ? PtaxCache.GetRoundedPrice(pv, instrument) : pv;
            
            switch(pt.Key)
            {
                case PTAXData.PointType.P1:
                    ret.p1 = cv;
                    break;
                    
                case PTAXData.PointType.P2:
                    ret.p2 = cv;
                    break;
                    
                case PTAXData.PointType.P3:
                    ret.p3 = cv;
                    break;
                    
                case PTAXData.PointType.P4:
                    ret.p4 = cv;
                    break;
            }
            
            if(isOffset)
            {
                sum += pv;
                cnt += 1;
            }

            if(pv > max)
            {
                max         = pv;
                isMaxOffset = isOffset;
            }
            
            if(pv < min)
            {
                min         = pv;
                isMinOffset = isOffset;
            }
        }
        
        // This is the only branch that clears isP5Data, so a raw P5 value is the only ptax left
        // unrounded.
        if(cnt == 0 && points.TryGetValue(PTAXData.PointType.P5, out PtaxPoint itemP5))
        {
            p5     = itemP5.PointValue;
            isP5Data = false;
        }
        else if(ptaxData.HasInitPTAX(date))
        {
            p5 = ptaxData.GetPTAX(date, PTAXData.PointType.P5);
        }
        else
        {
            p5 = cnt > 0 ? sum / cnt : 0;
        }

        ret.max   = isMaxOffset ? PtaxCache.GetRoundedPrice(max, instrument) : max;
        ret.min   = min == double.MaxValue ? 0 : isMinOffset ? PtaxCache.GetRoundedPrice(min, instrument) : min;
        ret.ptax  = isP5Data ? PtaxCache.GetRoundedPrice(p5, instrument) : p5;
        
        return ret;
    }

    /// <summary>
    /// Внесение в список индикатора для уведомлений об обновлении данных
    /// </summary>
    /// <param name="indicator">Индикатор</param>
    [Obfuscation(Exclude = true)]
    public static void AttachIndicator(IQuaneLioIndicator indicator)
    {
        lock(traderIndicatorsLockObj)
        {
            indicators.Add(indicator);
            
            // Only the first attach creates the cache. Later attaches reuse it, and they get lines
            // right away only once data has arrived.
            if(ptaxData == null)
            {
                InitDataIndicators();
            }
            else if(initialized)
            {
                OnPoints(indicator);
            }
        }
    }

    /// <summary>
    /// Удаление из списка индикатора для уведомлений об обновлении данных
    /// </summary>
    /// <param name="indicator">Индикатор</param>
    [Obfuscation(Exclude = true)]
    public static void DetachIndicator(IQuaneLioIndicator indicator)
    {
        lock(traderIndicatorsLockObj)
        {
            indicators.Remove(indicator);

            // When the last indicator leaves, the cache is torn down, and the next attach rebuilds
            // it.
            if(indicators.Count == 0)
                DeinitDataIndicators();
    	}
    }
}
