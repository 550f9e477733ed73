/*
 * Keeps an ordered list of chart period codes without repeats and maps each code to a localization
 * key or a translated display name. Periods are added one at a time, by flag group through
 * GetPeriodsForGroup, or together with related codes. Both filling constructors end by appending
 * the optional codes 10093 and 2011 unless their locales are hidden. The list keeps insertion
 * order until GetSortedPeriods sorts it in place, and FindNearestPeriod and GetPeriodNames both
 * depend on that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Charting;

namespace Charting4
{
  public class ChartPeriods
  {
    /// <summary>
    /// Built once in the static constructor. It is a single shared instance, so any AddPeriod or
    /// RemovePeriod call on it changes it for every reader.
    /// </summary>
    public static readonly ChartPeriods DefaultPeriods;

    private List<int> periods;

    static ChartPeriods()
    {
      DefaultPeriods = new ChartPeriods(PeriodGroup.Ticks | PeriodGroup.Intraday | PeriodGroup.Hours | PeriodGroup.Weeks | PeriodGroup.Months);
    }

    public ChartPeriods()
    {
      periods = new List<int>();
    }

    /// <summary>
    /// Adds the given codes in order, skipping repeats, then appends the optional codes.
    /// </summary>
    public ChartPeriods(params int[] periods)
      : this()
    {
      for (int i = 0; i < periods.Length; i++)
      {
        AddPeriod(periods[i]);
      }

      AddOptionalPeriods();
    }

    public ChartPeriods(PeriodGroup groups)
      : this()
    {
      AddPeriod(groups);
      AddOptionalPeriods();
    }

    /// <summary>
    /// Adds straight to the list without AddPeriod's duplicate check, so a code already passed to
    /// the params constructor would appear twice.
    /// </summary>
    private void AddOptionalPeriods()
    {
      if (!Localization2.IsHiddenLocale("chart.tic.second.name"))
      {
        periods.Add(10093);
      }

      if (!Localization2.IsHiddenLocale("chart.tic.range.name"))
      {
        periods.Add(2011);
      }
    }

    /// <summary>
    /// Joins the codes of every set flag in fixed flag order. For example, Ticks | Hours yields {
    /// 0, 1440 }, and a value with none of the known flags yields an empty array.
    /// </summary>
    protected int[] GetPeriodsForGroup(PeriodGroup group)
    {
      List<int> list = new List<int>();
      if ((group & PeriodGroup.Ticks) != 0)
      {
        list.AddRange(new int[1] { 0 });
      }

      if ((group & PeriodGroup.Intraday) != 0)
      {
        list.AddRange(new int[6] { 1, 5, 15, 30, 60, 240 });
      }

      if ((group & PeriodGroup.Hours) != 0)
      {
        list.AddRange(new int[1] { 1440 });
      }

      if ((group & PeriodGroup.Weeks) != 0)
      {
        list.AddRange(new int[2] { 10080, 43200 });
      }

      if ((group & PeriodGroup.Months) != 0)
      {
        list.AddRange(new int[1] { 525960 });
      }

      return list.ToArray();
    }

    /// <summary>
    /// An index out of range returns -1 instead of throwing.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("PeriodAt")]
    public int this[int index]
    {
      get
      {
        if (index < 0 || index >= periods.Count)
        {
          return -1;
        }

        return periods[index];
      }
    }

    public bool ContainsPeriod(int period)
    {
      return periods.Contains(period);
    }

    public int[] GetPeriods()
    {
      return periods.ToArray();
    }

    /// <summary>
    /// Sorts the stored list itself, so later reads through GetPeriods, the indexer and the name
    /// methods also see the sorted order. For example, 2011 then sits between 1440 and 10080.
    /// </summary>
    public int[] GetSortedPeriods()
    {
      periods.Sort();
      return periods.ToArray();
    }

    /// <summary>
    /// Returns the code itself when it is present. Otherwise it scans in list order for the first
    /// larger code and returns the code just before it. If that larger code is at index 0 it
    /// returns it, and if no code is larger it returns the last one. With [1, 5, 15], a request for
    /// 10 gives 5, 0 gives 1 and 99 gives 15, and an empty list gives -1. The result is the nearest
    /// lower code only when the list is sorted.
    /// </summary>
    public int FindNearestPeriod(int period)
    {
      if (ContainsPeriod(period))
      {
        return period;
      }

      if (periods.Count == 0)
      {
        return -1;
      }

      for (int i = 0; i < periods.Count; i++)
      {
        if (periods[i] > period)
        {
          if (i <= 0)
          {
            return periods[i];
          }

          return periods[i - 1];
        }
      }

      return periods[periods.Count - 1];
    }

    /// <summary>
    /// Stores the instance itself, not a copy of its codes, under the key AllowedPeriods.
    /// </summary>
    public Hashtable ToHashtable()
    {
      return new Hashtable { 
            { 
                "AllowedPeriods", this
            } };
    }

    public string GetPeriodNameKey(int period)
    {
      switch (period)
      {
        case 0:
          return "chart.tic.1tic.name";
        case 1:
          return "chart.tic.1min.name";
        case 5:
          return "chart.tic.5min.name";
        case 15:
          return "chart.tic.15min.name";
        case 30:
          return "chart.tic.30min.name";
        case 60:
          return "chart.tic.1hour.name";
        case 240:
          return "chart.tic.4hour.name";
        case 1440:
          return "chart.tic.1day.name";
        case 10080:
          return "chart.tic.week.name";
        case 43200:
          return "chart.tic.month.name";
        case 525960:
          return "chart.tic.year.name";
        case 10093:
          return "chart.tic.second.name";
        case 2011:
          return "chart.tic.range.name";
        default:
          return "chart.tic.custom";
      }
    }

    /// <summary>
    /// With addSeparator, puts "-" before 10093 and after any code of 240 or less that is directly
    /// followed by a code of 1440 or more. For the default list this gives ..., 240, "-", 1440,
    /// ..., 525960, "-", 10093, 2011 when both optional codes are present.
    /// </summary>
    public string[] GetPeriodNames(bool addSeparator)
    {
      List<string> list = new List<string>();
      for (int i = 0; i < periods.Count; i++)
      {
        int period = periods[i];
        if (addSeparator && period == 10093)
        {
          list.Add("-");
        }

        list.Add(GetPeriodNameKey(period));
        if (addSeparator && period <= 240 && i < periods.Count - 1 && periods[i + 1] >= 1440)
        {
          list.Add("-");
        }
      }

      return list.ToArray();
    }

    public string GetPeriodDisplayName(int period)
    {
      switch (period)
      {
        case 0:
          return Localization2.Translate("chart.AllowedPeriods.Ticks");
        case 1:
          return Localization2.Translate("chart.AllowedPeriods.1M");
        case 5:
          return Localization2.Translate("chart.AllowedPeriods.5M");
        case 15:
          return Localization2.Translate("chart.AllowedPeriods.15M");
        case 30:
          return Localization2.Translate("chart.AllowedPeriods.30M");
        case 60:
          return Localization2.Translate("chart.AllowedPeriods.1H");
        case 240:
          return Localization2.Translate("chart.AllowedPeriods.4H");
        case 1440:
          return Localization2.Translate("chart.AllowedPeriods.1D");
        case 10080:
          return Localization2.Translate("chart.AllowedPeriods.1W");
        case 43200:
          return Localization2.Translate("chart.AllowedPeriods.Month");
        case 525960:
          return Localization2.Translate("chart.AllowedPeriods.1Y");
        case 10093:
          return Localization2.Translate("chart.AllowedPeriods.1S");
        case 2011:
          return Localization2.Translate("chart.AllowedPeriods.Range");
        default:
          return Localization2.Translate("chart.tic.custom");
      }
    }

    /// <summary>
    /// Rebuilt on every read from the current list order, with one translated name per code.
    /// </summary>
    public string[] DisplayNames
    {
      get
      {
        string[] array = new string[periods.Count];
        for (int i = 0; i < periods.Count; i++)
        {
          array[i] = GetPeriodDisplayName(periods[i]);
        }

        return array;
      }
    }

    /// <summary>
    /// Adds the code and then its companions. 0 brings 10093, 1 brings 5, 15, 30, 60 and 240, and
    /// 1440 brings 10080, 43200 and 525960. Any other code adds only itself, and codes already
    /// present are not repeated.
    /// </summary>
    public void AddRelatedPeriods(int period)
    {
      AddPeriod(period);
      switch (period)
      {
        case 0:
          AddPeriod(10093);
          break;
        case 1:
          AddPeriod(5);
          AddPeriod(15);
          AddPeriod(30);
          AddPeriod(60);
          AddPeriod(240);
          break;
        case 1440:
          AddPeriod(10080);
          AddPeriod(43200);
          AddPeriod(525960);
          break;
      }
    }

    /// <summary>
    /// Returns false and changes nothing when the code is already present.
    /// </summary>
    public bool AddPeriod(int period)
    {
      if (!periods.Contains(period))
      {
        periods.Add(period);
        return true;
      }

      return false;
    }

    public void AddPeriod(PeriodGroup group)
    {
      int[] array = GetPeriodsForGroup(group);
      for (int i = 0; i < array.Length; i++)
      {
        AddPeriod(array[i]);
      }
    }

    /// <summary>
    /// List.Remove drops only the first match. The method returns false when the code is absent.
    /// </summary>
    public bool RemovePeriod(int period)
    {
      if (periods.Contains(period))
      {
        periods.Remove(period);
        return true;
      }

      return false;
    }

    public void RemovePeriod(PeriodGroup group)
    {
      int[] array = GetPeriodsForGroup(group);
      for (int i = 0; i < array.Length; i++)
      {
        RemovePeriod(array[i]);
      }
    }
  }
}
