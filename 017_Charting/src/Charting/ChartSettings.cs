/*
 * Holds a chart's settings (instrument, account, time-frame selection, drawing style, history
 * mode, history interval and session flags), keeps them consistent with each other, and raises a
 * ChartPropertyKey change notification as each one changes. The Instrument, Account,
 * ShowAllSessions and HistoryMode setters all lead into the CurrentSelection setter, often through
 * EnsureSelection. That setter rebuilds the selection with the account's spread plan, the mapped
 * history type and the session flag. It then recomputes the allowed drawing types, checks the
 * history mode and refreshes the interval list, whose chosen interval sets the history from-date
 * through ApplyHistoryInterval. Properties exports the settings as PropertyItem entries, and
 * callBack applies an edited list back in a fixed order.
 */
using com.TalnoNor.Trading.AdvancedChartNamespace;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.util;
using System;
using System.Collections;
using System.Collections.Generic;
using LorbeVik.Cache.Instruments;
using ChartSelection = Charting3.TimeFrameInfo;
using ChildTool = ChartStyles.ChildTool;
using MenuAction = global::Charting.ChartActionType;
using ChartItems;
using Cache = Trading.Orders.IInstrument;
using CacheInstrument = Trading.Orders.CachedInstrument;
using ChartScale = ChartStyles.ChartScale;
using PropertyEditorKind = ChartStyles.PropertyEditorKind;
using ActionState = Charting.ChartActionState;
using DataProcessor = Charting.ChartActionProcessor;

namespace Charting
{
  public partial class ChartSettings : ChangeNotifier<ChartPropertyKey>, ChildTool
  {
    /// <summary>
    /// Changing the instrument keeps the old one in previousInstrument and then reruns
    /// EnsureSelection, so the selection is rebuilt with the history type and plan that suit the
    /// new instrument before the Instrument notification goes out.
    /// </summary>
    public Cache Instrument
    {
      get
      {
        return this.instrument;
      }
      set
      {
        this.previousInstrument = this.instrument;
        this.instrument = value;
        this.EnsureSelection();
        this.NotifyChanged(new ChartItemValue(ChartPropertyKey.Instrument));
      }
    }

    /// <summary>
    /// EnsureSelection runs after the account is stored, so the selection picks up the new
    /// account's spread plan; with no instrument set, only the field and the notification change.
    /// </summary>
    public Account Account
    {
      get
      {
        return this.account;
      }
      set
      {
        this.account = value;
        this.EnsureSelection();
        this.NotifyChanged(new ChartItemValue(ChartPropertyKey.Account));
      }
    }

    /// <summary>
    /// The setter rebuilds the stored selection only when a refresh is pending, the value differs,
    /// or the stored selection's plan, history type or session flag no longer matches the account
    /// and instrument. A null value changes nothing, but the interval list is still refreshed at
    /// the end.
    /// </summary>
    public ChartSelection CurrentSelection
    {
      get
      {
        return this.selection;
      }
      set
      {
        bool intervalChanged = false;
        // A change of period is recorded so that UpdateIntervals resets the interval to the new
        // period's default instead of keeping the old one.
        if (value != null && this.selection != null && value.Period != this.selection.Period)
          intervalChanged = true;
        // OnlyMainSession equal to showAllSessions means the two are out of step, because a
        // selection is built with OnlyMainSession set to the opposite of showAllSessions.
        if (value != null && (this.refreshPending || value != this.selection || (this.instrument != null && this.account != null && (this.selection.Plan != this.account.SpreadPlan || this.selection.HistoryType != this.instrument.DefaultChartHistoryType || this.selection.OnlyMainSession == this.showAllSessions))))
        {
          this.refreshPending = false;
          // A cluster or profile selection that the user session may not use is dropped.
          // EnsureSelection then puts in the default selection, or leaves it null when there is no
          // instrument, and the early return skips UpdateIntervals.
          if (!UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_CLUSTER") && value.GetKind() == SelectionKind.Cluster || !UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_MARKET_PROFILE") && value.GetKind() == SelectionKind.Profile)
          {
            this.selection = null;
            this.EnsureSelection();
            return;
          }
          // Records whether the outgoing selection was a cluster, so that history mode can be put
          // back to Auto when the new selection is not one.
          bool flag = this.selection != null && this.selection.GetKind() == SelectionKind.Cluster;
          // Spread plan priority: the account's plan, else the trading server's default plan, else
          // the plan carried by the value itself.
          SpreadPlan spreadPlan = value.Plan;
          if (this.account != null)
            spreadPlan = this.account.SpreadPlan;
          else if (AppContext.Instance.GetTradingServer() != null)
            spreadPlan = AppContext.Instance.GetTradingServer().GetDefaultSpreadPlan();
          if (this.instrument != null)
          {
            // For options, a cluster or profile request is replaced by a new selection with a
            // fixed period of 15 that keeps only the requested chart data type; other requests are
            // copied with the current history type, plan and session flag.
            if ((value.GetKind() == SelectionKind.Cluster || value.GetKind() == SelectionKind.Profile) && this.instrument.InstrType == InstrumentTypeEnum.OPTIONS)
              this.selection = new ChartSelection(15, HistoryMapper.GetHistoryType(this.historyMode, this.instrument), value.ChartDataType, string.Empty, spreadPlan, !this.showAllSessions);
            else
              this.selection = value.CopyWith(HistoryMapper.GetHistoryType(this.historyMode, this.instrument), spreadPlan, !this.showAllSessions);
          }
          else
          {
            // With no instrument there is no history type to map, so the value is stored as given.
            this.selection = value;
          }
          this.NotifyChanged(new ChartItemValue(ChartPropertyKey.Selection));
          // UpdateDrawingTypes and ValidateHistoryMode run after the new selection is stored
          // because both read this.selection. ValidateHistoryMode may set HistoryMode, whose
          // setter assigns CurrentSelection again and so re-enters this setter.
          this.UpdateDrawingTypes();
          this.ValidateHistoryMode();
          if (this.selection.GetKind() == SelectionKind.Cluster)
          {
            Cache instrument = this.instrument;
            // A cluster needs volume history. When the instrument has none (its volume is only a
            // count of quotes), the mode is forced to Close, unless it is already Close, to avoid
            // needless recursion through the HistoryMode setter.
            if (instrument != null && instrument.VolumeHistoryMode == Charting3.VolumeHistoryMode.TickCount && this.HistoryMode != ChartSeriesKind.Close)
              this.HistoryMode = ChartSeriesKind.Close;
          }
          else if (flag)
            this.HistoryMode = ChartSeriesKind.Auto;
        }
        // Runs on every assignment, including a null or unchanged value, so the interval list
        // always follows the current period.
        this.UpdateIntervals(intervalChanged);
      }
    }

    /// <summary>
    /// Does nothing without an instrument. A missing selection is replaced by a period-1 selection
    /// using the instrument's default history type; an existing one is assigned to itself so that
    /// the CurrentSelection setter rechecks plan, history type and session flag.
    /// </summary>
    private void EnsureSelection()
    {
      if (this.instrument == null)
        return;
      if (this.CurrentSelection == null)
        this.CurrentSelection = new ChartSelection(1, this.instrument.DefaultChartHistoryType, Charting3.ChartMode.CreateMode(ChartDataType.Default, 1, ""), (SpreadPlan) null, false);
      else
        this.CurrentSelection = this.CurrentSelection;
    }

    /// <summary>
    /// The initial one-minute selection is written straight to the field, so no notification is
    /// raised and allowedDrawingTypes stays empty until the CurrentSelection setter first runs. A
    /// null IsChartAllow callback is treated as allowing every action in Properties.
    /// </summary>
    public ChartSettings(Func<MenuAction, bool> IsChartAllow)
    {
      this.selection = new ChartSelection(ChartSelection.GetPeriodMinutes(TimePeriods.Minute, 1), -1, Charting3.ChartMode.CreateMode(ChartDataType.Default, -1, ""), (SpreadPlan) null, false);
      this.drawingType = AdvancedChartDrawingType.Candle;
      this.allowedDrawingTypes = new List<AdvancedChartDrawingType>();
      this.drawingTypeBySelection = new Dictionary<string, AdvancedChartDrawingType>();
      this.intervals = new List<ChartScale>();
      this.showAllSessions = true;
      this.isChartAllowed = IsChartAllow;
    }

    /// <summary>
    /// The chosen type is remembered under the selection's key ("Time", "Range", "1Tick" or the
    /// data type name) even if it is not allowed. UpdateDrawingTypes then keeps it only when it is
    /// in the allowed list, otherwise it falls back to a default.
    /// </summary>
    public AdvancedChartDrawingType DrawingType
    {
      get
      {
        return this.drawingType;
      }
      set
      {
        this.drawingType = value;
        string selKey = this.GetSelectionKey(this.selection);
        if (selKey != null)
          this.drawingTypeBySelection[selKey] = this.drawingType;
        this.UpdateDrawingTypes();
      }
    }

    /// <summary>
    /// Returns a new list each call, empty for a null selection. For the Default data type, a
    /// cluster allows only Cluster, a profile only Profile and period 0 only Line; any other period
    /// allows the seven standard styles. Data types without a case allow only Candle.
    /// </summary>
    public List<AdvancedChartDrawingType> GetAllowedDrawingTypes(ChartSelection currentSelection)
    {
      List<AdvancedChartDrawingType> list = new List<AdvancedChartDrawingType>();
      if (currentSelection != null)
      {
        switch (currentSelection.ChartDataType)
        {
          case ChartDataType.Default:
            if (currentSelection.GetKind() == SelectionKind.Cluster)
            {
              list.Add(AdvancedChartDrawingType.Cluster);
              break;
            }
            if (currentSelection.GetKind() == SelectionKind.Profile)
            {
              list.Add(AdvancedChartDrawingType.Profile);
              break;
            }
            if (currentSelection.Period == 0)
            {
              list.Add(AdvancedChartDrawingType.Line);
              break;
            }
            // Periods that are multiples of 2011 are the same ones GetSelectionKey files under
            // "Range".
            if (currentSelection.Period % 2011 == 0)
            {
              list.Add(AdvancedChartDrawingType.Line);
              list.Add(AdvancedChartDrawingType.Bar);
              list.Add(AdvancedChartDrawingType.Candle);
              list.Add(AdvancedChartDrawingType.Dot);
              list.Add(AdvancedChartDrawingType.DotLine);
              list.Add(AdvancedChartDrawingType.Forest);
              list.Add(AdvancedChartDrawingType.Solid);
              break;
            }
            list.Add(AdvancedChartDrawingType.Line);
            list.Add(AdvancedChartDrawingType.Bar);
            list.Add(AdvancedChartDrawingType.Candle);
            list.Add(AdvancedChartDrawingType.Dot);
            list.Add(AdvancedChartDrawingType.DotLine);
            list.Add(AdvancedChartDrawingType.Forest);
            list.Add(AdvancedChartDrawingType.Solid);
            break;
          case ChartDataType.Renco:
            list.Add(AdvancedChartDrawingType.Line);
            list.Add(AdvancedChartDrawingType.Renko);
            list.Add(AdvancedChartDrawingType.Dot);
            list.Add(AdvancedChartDrawingType.DotLine);
            list.Add(AdvancedChartDrawingType.Forest);
            list.Add(AdvancedChartDrawingType.Solid);
            break;
          case ChartDataType.Kagi:
            list.Add(AdvancedChartDrawingType.Kagi);
            break;
          case ChartDataType.ThreeLinesBreak:
            list.Add(AdvancedChartDrawingType.Line);
            list.Add(AdvancedChartDrawingType.LinesBreak);
            list.Add(AdvancedChartDrawingType.Dot);
            list.Add(AdvancedChartDrawingType.DotLine);
            list.Add(AdvancedChartDrawingType.Forest);
            list.Add(AdvancedChartDrawingType.Solid);
            break;
          case ChartDataType.TicTac:
            list.Add(AdvancedChartDrawingType.TicTac);
            list.Add(AdvancedChartDrawingType.Candle);
            break;
          default:
            list.Add(AdvancedChartDrawingType.Candle);
            break;
        }
      }
      return list;
    }

    /// <summary>
    /// Fallback order when the remembered type is missing or not allowed: Candle (except for
    /// TicTac), then Renko, then LinesBreak, then the first allowed type. Example: TicTac allows
    /// TicTac and Candle; Candle is passed over and neither Renko nor LinesBreak is present, so
    /// TicTac is chosen. A non-null selection is expected, since the last fallback reads the first
    /// entry of the allowed list.
    /// </summary>
    private void UpdateDrawingTypes()
    {
      ChartSelection currentSelection = this.selection;
      this.allowedDrawingTypes = this.GetAllowedDrawingTypes(currentSelection);
      string selKey = this.GetSelectionKey(this.selection);
      if (selKey != null && this.drawingTypeBySelection.ContainsKey(selKey) && this.allowedDrawingTypes.Contains(this.drawingTypeBySelection[selKey]))
        this.drawingType = this.drawingTypeBySelection[selKey];
      else if (this.allowedDrawingTypes.Contains(AdvancedChartDrawingType.Candle) && currentSelection.ChartDataType != ChartDataType.TicTac)
        this.drawingType = AdvancedChartDrawingType.Candle;
      else if (this.allowedDrawingTypes.Contains(AdvancedChartDrawingType.Renko))
        this.drawingType = AdvancedChartDrawingType.Renko;
      else if (this.allowedDrawingTypes.Contains(AdvancedChartDrawingType.LinesBreak))
        this.drawingType = AdvancedChartDrawingType.LinesBreak;
      else
        this.drawingType = this.allowedDrawingTypes[0];
      this.NotifyChanged(new ChartItemValue(ChartPropertyKey.DrawingType));
    }

    /// <summary>
    /// Needs the instrument to be a CachedInstrument with a data cache, because of the casts. The
    /// current mode is valid when the cache lists the selection's history type for its period.
    /// Trades additionally needs a non-zero period and Quotes needs period 0, while Auto is always
    /// valid. An invalid mode becomes Auto, which rebuilds the selection through the HistoryMode
    /// setter.
    /// </summary>
    private void ValidateHistoryMode()
    {
      if (this.instrument == null || ((CacheInstrument) this.instrument).DataCache == null || this.selection == null)
        return;
      List<int> numList = new List<int>((IEnumerable<int>) ((CacheInstrument) this.instrument).DataCache.GetHistoryTypes(this.selection.Period));
      bool flag;
      if (this.HistoryMode == ChartSeriesKind.Auto)
        flag = true;
      else if (this.HistoryMode == ChartSeriesKind.Trades)
        flag = numList.Contains(this.selection.HistoryType) && this.selection.Period != 0;
      else if (this.HistoryMode == ChartSeriesKind.Quotes)
        flag = numList.Contains(this.selection.HistoryType) && this.selection.Period == 0;
      else
        flag = numList.Contains(this.selection.HistoryType);
      if (flag)
        return;
      this.HistoryMode = ChartSeriesKind.Auto;
    }

    /// <summary>
    /// Returns null for a null selection, and callers then skip remembering a drawing type. Default
    /// data is split into "1Tick" (period 0), "Range" (multiples of 2011) and "Time"; other data
    /// types use their enum name.
    /// </summary>
    private string GetSelectionKey(ChartSelection currentSelection)
    {
      if (currentSelection != null)
      {
        ChartDataType dataType = currentSelection.ChartDataType;
        if (dataType == ChartDataType.Default)
        {
          if (currentSelection.Period == 0)
            return "1Tick";
          if (currentSelection.Period % 2011 == 0)
            return "Range";
          return "Time";
        }
        return currentSelection.ChartDataType.ToString();
      }
      return null;
    }

    /// <summary>
    /// Assigning an equal interval does nothing. A new one recomputes the history from-date before
    /// the Interval notification goes out.
    /// </summary>
    public ChartScale CurrentInterval
    {
      get
      {
        return this.currentInterval;
      }
      set
      {
        if (this.currentInterval != value)
          this.currentInterval = value;
        else
          return;
        this.ApplyHistoryInterval(this.currentInterval);
        this.NotifyChanged(new ChartItemValue(ChartPropertyKey.Interval));
      }
    }

    /// <summary>
    /// Keeps the current interval when the new period's list contains it and no reset is asked for,
    /// and only reapplies it so that the from-date follows any move of the start date. Otherwise it
    /// switches to the period's default through CurrentInterval. When that switch changes the
    /// interval, two Interval notifications are raised.
    /// </summary>
    private void UpdateIntervals(bool resetToDefault = false)
    {
      if (this.CurrentSelection == null)
        return;
      this.intervals = HistoryIntervals.GetIntervals(this.CurrentSelection.Period);
      bool flag = false;
      for (int index = 0; index < this.intervals.Count; ++index)
      {
        if (this.currentInterval == this.intervals[index])
        {
          flag = true;
          break;
        }
      }
      if (resetToDefault || !flag)
        this.CurrentInterval = HistoryIntervals.GetDefaultInterval(this.CurrentSelection.Period);
      else
        this.ApplyHistoryInterval(this.currentInterval);
      this.NotifyChanged(new ChartItemValue(ChartPropertyKey.Interval));
    }

    /// <summary>
    /// For the Exchange range kinds the stored base date is returned unchanged. Otherwise the
    /// getter moves the base date to midnight at the end of the current server day. Example: at
    /// 14:30 on day D the base becomes D+1 00:00:00, and one second earlier is D 23:59:59, so later
    /// reads that day leave it alone.
    /// </summary>
    public DateTime HistoryStartDate
    {
      get
      {
        if (this.rangeKind == RangeKind.Exchange || this.rangeKind == RangeKind.ExchangeShiftFromServer)
          return this.historyBaseDate;
        DateTime now = Utils.ServerTime;
        if (now.Date != this.historyBaseDate.AddSeconds(-1.0).Date)
          this.historyBaseDate = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59).AddSeconds(1.0);
        return this.historyBaseDate;
      }
      set
      {
        this.historyBaseDate = value;
      }
    }

    /// <summary>
    /// Does nothing without a trading server. History is looked up in the instrument's data cache,
    /// or in the session cache when there is none. The start date is adjusted first; if that gives
    /// DateTime.MinValue, the current from-date is only re-adjusted and descr is not used.
    /// Otherwise descr.Count units of descr.Unit are subtracted from the start date.
    /// </summary>
    public void ApplyHistoryInterval(ChartScale descr)
    {
      if (AppContext.Instance.GetTradingServer() == null)
        return;
      TradeHistory.DataCache2 target = this.instrument == null || ((CacheInstrument) this.instrument).DataCache == null ? UserSession.Current.DCache : ((CacheInstrument) this.instrument).DataCache;
      DateTime dateTime = AppContext.Instance.GetTradingServer().AdjustDate(this.HistoryStartDate, target, false);
      if (dateTime == DateTime.MinValue)
      {
        dateTime = AppContext.Instance.GetTradingServer().AdjustDate(this.historyFromDate, target, false);
        this.historyFromDate = dateTime;
      }
      else
      {
        // Minute intervals count back from the adjusted start, except for the Client range kind,
        // which counts back from the current server time.
        if (descr.Unit == 1)
        {
          if (this.rangeKind == RangeKind.Client)
            dateTime = Utils.ServerTime.AddMinutes((double) (-descr.Count));
          else
            dateTime = dateTime.AddMinutes((double) (-descr.Count));
        }
        else if (descr.Unit == 1440)
        {
          // Without an instrument, trading days are subtracted through Utils and the result is
          // adjusted again; with one, calendar days are subtracted.
          if (this.Instrument == null)
          {
            Utils.SubtractTradingDays(ref dateTime, this.HistoryStartDate, descr.Count);
            dateTime = AppContext.Instance.GetTradingServer().AdjustDate(dateTime, target, false);
          }
          else
            dateTime = dateTime.AddDays((double) (-descr.Count));
        }
        else if (descr.Unit == 43200)
        {
          int num = -descr.Count;
          long ticks = 26784000000000L;
          // When Count is positive and the date's ticks are below the constant, the result is
          // DateTime.MinValue instead of calling AddMonths; a zero or negative Count is always
          // applied.
          dateTime = num >= 0 || dateTime.Ticks - ticks >= 0L ? dateTime.AddMonths(-descr.Count) : DateTime.MinValue;
        }
        else if (descr.Unit == 525960)
        {
          int num = -descr.Count;
          long ticks = 316224000000000L;
          // Same guard as for months, applied to the unit handled by AddYears.
          dateTime = num >= 0 || dateTime.Ticks - ticks >= 0L ? dateTime.AddYears(-descr.Count) : DateTime.MinValue;
        }
        else
          dateTime = AppContext.Instance.GetTradingServer().AdjustDate(this.historyFromDate, target, false);
        this.historyFromDate = dateTime;
      }
    }

    /// <summary>
    /// The setter rebuilds the selection with the same period and the history type mapped from the
    /// new mode, through CurrentSelection, so a mode change runs the whole selection pipeline
    /// before the HistoryMode notification.
    /// </summary>
    public ChartSeriesKind HistoryMode
    {
      get
      {
        return this.historyMode;
      }
      set
      {
        this.historyMode = value;
        if (this.selection != null)
          this.CurrentSelection = this.selection.CopyWith(this.selection.Period, HistoryMapper.GetHistoryType(this.historyMode, this.instrument));
        this.NotifyChanged(new ChartItemValue(ChartPropertyKey.HistoryMode));
      }
    }

    public bool ShowEmptyBars
    {
      get
      {
        return this.showEmptyBars;
      }
      set
      {
        this.showEmptyBars = value;
        this.NotifyChanged(new ChartItemValue(ChartPropertyKey.ShowEmptyBars));
      }
    }

    public bool ShowAllSessions
    {
      get
      {
        return this.showAllSessions;
      }
      // Utils.ForceAllSessions overrides any value to true. EnsureSelection then rebuilds the
      // selection so that its OnlyMainSession flag is the opposite of this value; with no
      // instrument only the field changes.
      set
      {
        this.showAllSessions = value;
        if (Utils.ForceAllSessions)
          this.showAllSessions = true;
        this.EnsureSelection();
        this.NotifyChanged(new ChartItemValue(ChartPropertyKey.ShowAllSessions));
      }
    }

    /// <summary>
    /// Releases only the account and instrument references; the selection, intervals and
    /// drawing-type memory are kept.
    /// </summary>
    public override void Dispose()
    {
      this.account = null;
      this.instrument = null;
      this.previousInstrument = null;
    }

    /// <summary>
    /// Builds a fresh list for the property editor on each read. A cluster selection exports
    /// neither the drawing style nor the history mode, and a profile exports the history mode only.
    /// The hidden timeFrameInfo, HistoryPeriod and HistoryKoef entries let callBack restore the
    /// selection and interval exactly.
    /// </summary>
    public ArrayList Properties
    {
      get
      {
        ArrayList arrayList = new ArrayList();
        PropertyItem descriptor = null;
        if (this.CurrentSelection != null && this.CurrentSelection.GetKind() != SelectionKind.Cluster)
        {
          if (this.CurrentSelection.GetKind() != SelectionKind.Profile)
          {
            descriptor = new PropertyItem("property.gr_type", (int) this.DrawingType, (short) 185, "property.Data Style");
            List<AdvancedChartDrawingType> list1 = this.GetAllowedDrawingTypes(this.CurrentSelection);
            descriptor.Values = new object[list1.Count];
            for (int index = 0; index < list1.Count; ++index)
              ((object[]) descriptor.Values)[index] = new Utils.ComboItem(Localization2.Translate("chart.tool." + list1[index].ToString().ToLower()), (int) list1[index]);
            descriptor.SortIndex = (byte) 0;
            descriptor.ValueType = 0;
            descriptor.DependentNames.AddRange((IEnumerable<string>) new string[7]
            {
              "property.bodyColor",
              "property.borderColor",
              "property.wickColor",
              "property.Doji",
              "property.barsHiLowColor",
              "property.solidPriceColor",
              "property.HistogramLineColor"
            });
            descriptor.EditorKind = PropertyEditorKind.ComboBox;
            arrayList.Add(descriptor);
          }
          descriptor = new PropertyItem("HistoryType", (int) this.HistoryMode, (short) 185, "property.Data Style");
          Array values = Enum.GetValues(typeof (ChartSeriesKind));
          ArrayList list2 = new ArrayList();
          if (this.selection != null)
          {
            for (int index = 0; index < values.Length; ++index)
            {
              // Each ChartSeriesKind is offered only if the action processor reports it available
              // for the current period, instrument and mode; with none available, the entry is
              // moved to the hidden group.
              ActionState et = DataProcessor.GetActionState(new AvailabilityQuery((ChartSeriesKind) values.GetValue(index)), this.selection.Period, this.Instrument, this.HistoryMode);
              if (et.IsAvailable)
                list2.Add(new Utils.ComboItem(Localization2.Translate(et.MenuKey), (int) (ChartSeriesKind) values.GetValue(index)));
            }
          }
          if (list2.Count > 0)
            descriptor.Values = list2.ToArray();
          else
            descriptor.Group = "property.hidden";
          descriptor.SortIndex = (byte) 1;
          descriptor.ValueType = 0;
          descriptor.DependentNames.AddRange((IEnumerable<string>) new string[3]
          {
            "property.BidLineColor",
            "property.AskLineColor",
            "property.LastPriceLineColor"
          });
          descriptor.EditorKind = PropertyEditorKind.ComboBox;
          arrayList.Add(descriptor);
        }
        string str1 = "#2#" + Localization2.Translate("property.SeparatorGroup.Show");
        // A null isChartAllowed callback shows the empty-bars option.
        if (this.isChartAllowed == null || this.isChartAllowed(MenuAction.ShowEmptyBars))
        {
          descriptor = new PropertyItem("property.ShowEmptyBars", this.ShowEmptyBars, (short) 4, "property.Time Scale");
          descriptor.ParentGroup = str1;
          descriptor.SortIndex = (byte) 1;
          arrayList.Add(descriptor);
        }
        // Hidden when all sessions are forced, because the ShowAllSessions setter would override
        // any change.
        if (!Utils.ForceAllSessions)
        {
          descriptor = new PropertyItem("property.showAllSessions", this.ShowAllSessions, (short) 4, "property.Time Scale");
          descriptor.ParentGroup = str1;
          descriptor.SortIndex = (byte) 2;
          arrayList.Add(descriptor);
        }
        if (this.selection != null)
        {
          descriptor = new PropertyItem("timeFrameInfo", this.selection.ToXmlString(), (short) 3, "property.hidden");
          descriptor.SortIndex = (byte) 2;
          arrayList.Add(descriptor);
        }
        if (this.currentInterval != (ChartScale) null)
        {
          // HistoryPeriod carries the interval's Unit and HistoryKoef its Count; callBack reads
          // both back.
          arrayList.Add(new PropertyItem("HistoryPeriod", this.currentInterval.Unit, (short) 0, "property.hidden"));
          arrayList.Add(new PropertyItem("HistoryKoef", this.currentInterval.Count, (short) 0, "property.hidden"));
        }
        return arrayList;
      }
    }

    /// <summary>
    /// Applies an edited property list in a fixed order: history mode, sessions, empty bars,
    /// selection, interval, then drawing style last, so the style is remembered under the final
    /// selection's key. The flag records a change that still needs the selection rechecked.
    /// </summary>
    public void callBack(ArrayList v)
    {
      bool flag = false;
      PropertyItem descriptor1 = PropertyItem.Find(v, "HistoryType");
      if (descriptor1 != null && descriptor1.Value is int && (int) this.HistoryMode != (int) descriptor1.Value)
      {
        this.HistoryMode = (ChartSeriesKind) (int) descriptor1.Value;
        flag = true;
      }
      PropertyItem descriptor2 = PropertyItem.Find(v, "property.showAllSessions");
      if (descriptor2 != null && descriptor2.Value is bool && this.ShowAllSessions != (bool) descriptor2.Value)
      {
        this.ShowAllSessions = (bool) descriptor2.Value;
        flag = true;
      }
      PropertyItem descriptor3 = PropertyItem.Find(v, "property.ShowEmptyBars");
      if (descriptor3 != null && descriptor3.Value is bool && this.ShowEmptyBars != (bool) descriptor3.Value)
      {
        this.ShowEmptyBars = (bool) descriptor3.Value;
        flag = true;
      }
      PropertyItem descriptor4 = PropertyItem.Find(v, "timeFrameInfo");
      // A restored selection takes its history type from the XML, not from the mode just set, and
      // is given the account's plan and the current session flag. The flag is cleared because this
      // assignment has already run the selection setter.
      if (!Utils.IgnoreTimeFrameInfo && descriptor4 != null && descriptor4.Value is string)
      {
        ChartSelection descriptor5 = ChartSelection.FromXmlString((string) descriptor4.Value);
        SpreadPlan spreadPlan = this.account != null ? this.account.SpreadPlan : (SpreadPlan) null;
        this.CurrentSelection = descriptor5.CopyWith(descriptor5.HistoryType, spreadPlan, !this.showAllSessions);
        flag = false;
      }
      int newPeriod = -1;
      int newK = -1;
      PropertyItem descriptor5_1 = PropertyItem.Find(v, "HistoryPeriod");
      if (descriptor5_1 != null && descriptor5_1.Value is int)
        newPeriod = (int) descriptor5_1.Value;
      PropertyItem descriptor5_2 = PropertyItem.Find(v, "HistoryKoef");
      if (descriptor5_2 != null && descriptor5_2.Value is int)
        newK = (int) descriptor5_2.Value;
      // The interval is applied only when both stored values are present and non-negative.
      if (newPeriod >= 0 && newK >= 0)
        this.CurrentInterval = new ChartScale(newK, newPeriod);
      PropertyItem descriptor6 = PropertyItem.Find(v, "property.gr_type");
      if (descriptor6 != null && descriptor6.Value is int)
        this.DrawingType = (AdvancedChartDrawingType) (int) descriptor6.Value;
      if (!flag)
        return;
      // Self-assignment makes the CurrentSelection setter recheck the selection after the mode or
      // session change.
      this.CurrentSelection = this.CurrentSelection;
    }

    /// <summary>
    /// Only marks the next CurrentSelection assignment to rebuild even if the value is unchanged;
    /// the setter clears the mark.
    /// </summary>
    internal void OnDataRefreshed(object sender, EventArgs e)
    {
      this.refreshPending = true;
    }

        #region Fields the code above uses

        protected internal Account account;
        protected internal List<AdvancedChartDrawingType> allowedDrawingTypes;
        protected internal AdvancedChartDrawingType drawingType;
        /// <summary>
        /// Remembered drawing style per GetSelectionKey key, kept for the life of the settings
        /// object.
        /// </summary>
        protected internal Dictionary<string, AdvancedChartDrawingType> drawingTypeBySelection;
        /// <summary>
        /// End-of-day base that HistoryStartDate rolls forward for non-Exchange range kinds.
        /// </summary>
        protected internal DateTime historyBaseDate;
        /// <summary>
        /// Start of the loaded history, computed by ApplyHistoryInterval.
        /// </summary>
        protected internal DateTime historyFromDate;
        protected internal ChartSeriesKind historyMode;
        protected internal Cache instrument;
        /// <summary>
        /// Set by the Instrument setter to the instrument it replaces.
        /// </summary>
        protected internal Cache previousInstrument;
        protected internal ChartScale currentInterval;
        protected internal List<ChartScale> intervals;

        // TemplateService writes the model through these names.
        protected internal Cache hxs { get => instrument; set => instrument = value; }
        protected internal Account hxt { get => account; set => account = value; }
        protected internal ChartSelection hxu { get => selection; set => selection = value; }
        /// <summary>
        /// Unlike its neighbours, this one goes through the DrawingType setter, so writing it also
        /// records the style per selection key and raises a DrawingType notification.
        /// </summary>
        protected internal AdvancedChartDrawingType hxv { get => DrawingType; set => DrawingType = value; }
        protected internal ChartScale hxw { get => currentInterval; set => currentInterval = value; }
        protected internal DateTime hxx { get => historyBaseDate; set => historyBaseDate = value; }
        protected internal ChartSeriesKind hxy { get => historyMode; set => historyMode = value; }
        protected internal bool hxz { get => showAllSessions; set => showAllSessions = value; }
        protected internal bool hya { get => showEmptyBars; set => showEmptyBars = value; }
        protected internal Func<MenuAction, bool> isChartAllowed;
        // The chart reads the previous instrument, the history's from-date and the range kind under these names.
        public Trading.Orders.IInstrument PreviousInstrument { get => previousInstrument; set => previousInstrument = value; }
        /// <summary>
        /// The Exchange kinds keep the base date fixed, and Client counts minute intervals back
        /// from the current server time.
        /// </summary>
        protected internal RangeKind rangeKind;
        public DateTime RangeStart { get => historyFromDate; set => historyFromDate = value; }
        public RangeKind RangeType { get => rangeKind; set => rangeKind = value; }
        protected internal bool refreshPending;
        protected internal ChartSelection selection;
        /// <summary>
        /// Kept opposite to the selection's OnlyMainSession flag whenever the selection is rebuilt.
        /// </summary>
        protected internal bool showAllSessions;
        protected internal bool showEmptyBars;

        #endregion
    }
}
