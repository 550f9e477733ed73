/*
 * Turns chart setting changes and panel options into state on the chart model. A ChartSettingItem
 * names one ChartSettingId and wraps a ChartSettingUpdateCommand carrying that id.
 * ChartSettingsUpdater receives the item with a value and writes the value into the chart's
 * ChartProperties. When the item requires it, the updater then reloads the chart or asks for a
 * refresh. DateRangeStickGroup and AllPricePanelSettings publish their options as a flat list of
 * DynProperty entries keyed by string names in Properties and read the same names back in
 * callBack, so the names on both sides must stay in step. TimeAndSalesPanelSettings reads its own
 * names in callBack, and both panel settings own a DateRangeStickGroup whose entries travel in the
 * same list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using AppCore;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Localization;

namespace Charting {

    /// <summary>
    /// Command whose value is the ChartSettingId it updates; ChartSettingItem creates one per item
    /// so the executor can switch on that id.
    /// </summary>
    public class ChartSettingUpdateCommand : Commands.Command<ChartSettingId> {
        public ChartSettingUpdateCommand(ChartSettingId value) {
            base.SetValue(value);
        }
    }
    public partial class ChartSettingsUpdater : Commands.CommandExecutor<ChartSettingId> {
        /// <summary>
        /// Holds the chart whose ChartProperties every command writes to; Dispose clears this
        /// reference, so a command executed after disposal finds no chart.
        /// </summary>
        public ChartSettingsUpdater(AdvancedChart2 chart) {
            this.chart = chart;
        }

        /// <summary>
        /// Casts value to the type the setting id expects, so a value of the wrong type throws
        /// InvalidCastException. Ids not listed leave the chart untouched but still reach the
        /// refresh check below. The command must be a ChartSettingItem, since it is cast to one to
        /// read RequiresRefresh.
        /// </summary>
        protected override void ExecuteCommandInner(Commands.ICommandItem<ChartSettingId> command, object value) {
            switch (command.GetCommand().GetValue()) {
                case ChartSettingId.Aggregation:
                    this.chart.ChartProperties.Chart = (ChartModel.AggregationOptions)value;
                    break;
                case ChartSettingId.Account:
                    this.chart.ChartProperties.Account = (Account)value;
                    break;
                case ChartSettingId.Selection:
                    this.chart.ChartProperties.CurrentSelection = (TimeUtils.ChartSelection)value;
                    break;
                case ChartSettingId.DrawingType:
                    this.chart.ChartProperties.DrawingType = (AdvancedChartDrawingType)value;
                    break;
                case ChartSettingId.Period:
                    this.chart.ChartProperties.PeriodDescriptor = (PeriodDesc)value;
                    break;
                case ChartSettingId.ShowAllSessions:
                    this.chart.ChartProperties.ShowAllSessions = (bool)value;
                    break;
                case ChartSettingId.ShowEmptyBars:
                    this.chart.ChartProperties.ShowEmptyBars = (bool)value;
                    // Toggling empty bars changes which bars get indices, so the main series, the
                    // side panel series and each overlay series recompute them here. The side
                    // panel and overlay series are only recalculated when they are CashSeries.
                    // This id is not in RequiresRefresh, so no reload follows.
                    if (this.chart.DataSeries != null) this.chart.DataSeries.RecalcIndices();
                    if (this.chart.SidePanel.Content.Series != null)
                        (this.chart.SidePanel.Content.Series as CashSeries)?.RecalcIndices();
                    for (int i = 0; i < this.chart.Overlays.Count; ++i)
                        (this.chart.Overlays[i].Renderer.Series as CashSeries)?.RecalcIndices();
                    break;
                case ChartSettingId.HistoryMode:
                    this.chart.ChartProperties.HistoryMode = (HistoryMode)value;
                    break;
                case ChartSettingId.SessionDate:
                    this.chart.ChartProperties.SessionDate = (DateTime)value;
                    break;
            }
            // DrawingType, ShowEmptyBars and any id outside the RequiresRefresh list stop here
            // after the value is stored.
            if (!((ChartSettingItem)command).RequiresRefresh)
                return;
            // When deferred, the chart only raises a refresh request instead of reloading at once
            // with all three flags false.
            if (!this.isDeferred)
                this.chart.LoadChart(false, false, false);
            else this.chart.RaiseRefreshRequested();
        }

        /// <summary>
        /// Drops the chart reference before the base disposal runs.
        /// </summary>
        public override void Dispose() {
            this.chart = null;
            base.Dispose();
        }
    }
    /// <summary>
    /// Binds one ChartSettingId to a command for the updater and decides whether applying it needs
    /// a chart reload.
    /// </summary>
    public class ChartSettingItem : Commands.CommandItem<ChartSettingId> {
        public ChartSettingItem(ChartSettingId itemType) {
            base.SetCommand((Commands.ICommand<ChartSettingId>)new ChartSettingUpdateCommand(itemType));
        }

        /// <summary>
        /// True only for Selection, Period, Aggregation, Account, HistoryMode, ShowAllSessions and
        /// SessionDate; every other id returns false.
        /// </summary>
        public bool RequiresRefresh {
            get {
                switch (this.GetCommand().GetValue()) {
                    case ChartSettingId.Selection:
                    case ChartSettingId.Period:
                    case ChartSettingId.Aggregation:
                    case ChartSettingId.Account:
                    case ChartSettingId.HistoryMode:
                    case ChartSettingId.ShowAllSessions:
                    case ChartSettingId.SessionDate:
                        return true;
                    default:
                        return false;
                }
            }
        }
    }

    public partial class DateRangeStickGroup : IChartItem {
        /// <summary>
        /// Setting the color disposes the old brush and builds a new one, while the existing pen is
        /// recolored in place, so the pen must already exist, which the constructor ensures.
        /// </summary>
        public System.Drawing.Color GroupColor {
            get {
                return this.color;
            }
            set {
                color = value;
                this.brush?.Dispose();
                this.brush = new System.Drawing.SolidBrush(color);
                this.pen.Color = color;
            }
        }
        /// <summary>
        /// Defaults to DarkOliveGreen with an empty stick list, an empty name prefix and KeepRange
        /// on; the pen and brush made here belong to the group.
        /// </summary>
        public DateRangeStickGroup() {
            this.color = System.Drawing.Color.DarkOliveGreen;
            this.pen = new System.Drawing.Pen(this.color);
            this.brush = new System.Drawing.SolidBrush(this.color);
            this.sticks = new List<DateRangeStick>();
            this.NamePrefix = "";
            this.keepRange = true;
        }
        /// <summary>
        /// The prefix starts every property name the group writes, and propertyGroup becomes the
        /// group of its KeepRange entry, so two groups sharing one list need different prefixes to
        /// keep their entries apart.
        /// </summary>
        public DateRangeStickGroup(string propertyGroup, string namePrefix) : this() {
            this.propertyGroup = propertyGroup;
            this.NamePrefix = namePrefix;
        }

        /// <summary>
        /// Succeeds only with exactly two sticks and returns their Data ordered low to high
        /// regardless of stick order: for Data 500 and 200 it yields from 200 and to 500. On
        /// failure both outputs are 0.
        /// </summary>
        public bool TryGetRange(out double from, out double to) {
            from = to = 0d;
            if (this.sticks == null || this.sticks.Count != 2) return false;
            from = Math.Min(this.sticks[0].Data, this.sticks[1].Data);
            to = Math.Max(this.sticks[0].Data, this.sticks[1].Data);
            return true;
        }

        /// <summary>
        /// Builds a new list on each read: the KeepRange flag first, then one hidden entry per
        /// stick holding its serialized form under prefix.dateRangeStick_N, where N is the stick's
        /// position.
        /// </summary>
        public ArrayList Properties {
            get {
                ArrayList list = new ArrayList();

                DynProperty dynProp1 = new DynProperty(this.NamePrefix + ".KeepRange", this.keepRange, 4, this.propertyGroup);
                list.Add(dynProp1);

                for (int i1 = 0; i1 < this.sticks.Count; i1++) {
                    dynProp1 = new DynProperty(this.NamePrefix + ".dateRangeStick_" + i1.ToString(), ObjectSerializer.Serialize(this.sticks[i1]), 3, "property.hidden");
                    list.Add(dynProp1);
                }
                return list;
            }
        }
        /// <summary>
        /// Restores KeepRange only when a bool is found. With no sticks yet it looks for entries 0
        /// and 1 and appends each one that deserializes, so a list holding only entry 1 places it
        /// at position 0. With existing sticks it overwrites positions in place and never grows or
        /// shrinks the list. Missing or undeserializable entries are skipped, leaving the old
        /// stick.
        /// </summary>
        public void callBack(ArrayList properties) {
            DynProperty dynProp1 = DynProperty.FindProperty(properties, this.NamePrefix + ".KeepRange");
            if (dynProp1 != null && dynProp1.Value is bool) {
                this.keepRange = (bool)dynProp1.Value;
            }
            bool isEmpty = this.sticks.Count == 0;
            if (this.sticks != null) {
                int i1 = 0;
                while (i1 < (isEmpty ? 2 : this.sticks.Count)) {
                    dynProp1 = DynProperty.FindProperty(properties,
                        this.NamePrefix + ".dateRangeStick_" + i1.ToString());
                    if (dynProp1 != null) {
                        DateRangeStick dateRangeStick =
                            ObjectSerializer.Deserialize(dynProp1.Value.ToString()) as DateRangeStick;
                        if (dateRangeStick != null) {
                            if (isEmpty) {
                                this.sticks.Add(dateRangeStick);
                            }
                            else {
                                this.sticks[i1] = dateRangeStick;
                            }
                        }
                    }
                    i1++;
                }
            }
        }
    }

    public partial class AllPricePanelSettings : IChartItem {
        /// <summary>
        /// Assigning the current value returns early and changes nothing.
        /// </summary>
        public PriceStepType PriceStep {
            get {
                return this.priceStep;
            }
            set {
                if (priceStep == value) return;
                this.priceStep = value;
            }
        }
        /// <summary>
        /// In PriceRange mode this is the stored rangeFrom. Otherwise it takes the current
        /// instrument time, picks the period start and converts it to server time. Custom returns
        /// customFrom unconverted, and a period type not listed falls through with customFrom,
        /// which is then converted.
        /// </summary>
        public DateTime RangeStart {
            get {
                if (this.calcStyle == PanelCalcStyle.PriceRange) return this.rangeFrom;
                var dateTime1 = ServiceLocator.Get().GetTimeConverter().ToInstrumentTime(Utils.GetNow(), ServiceLocator.Get().Data.DCache);
                var dateTime = this.customFrom;
                DateTime dateTime2 = dateTime;
                switch (this.periodType) {
                    case DateTimePeriodType.Today:
                        dateTime2 = new DateTime(dateTime1.Year, dateTime1.Month, dateTime1.Day, 0, 0, 0);
                        break;
                    case DateTimePeriodType.Yesterday:
                        dateTime2 = new DateTime(dateTime1.Year, dateTime1.Month, dateTime1.Day, 0, 0, 0);
                        dateTime2 = dateTime2.AddDays(-1.0);
                        break;
                    // DayOfWeek maps Sunday to 0, so Sunday is moved to 7 to make Monday day 1.
                    // Subtracting num minus 1 then lands on Monday: Wednesday (3) goes back 2 days
                    // and Sunday (7) goes back 6.
                    case DateTimePeriodType.CurrentWeek: {
                        dateTime2 = new DateTime(dateTime1.Year, dateTime1.Month, dateTime1.Day, 0, 0, 0);
                        int num = (int)dateTime2.DayOfWeek;
                        if (num == 0) num = 7;
                        dateTime2 = dateTime2.AddDays((double)(-(double)num + 1));
                        break;
                    }
                    // Going back num plus 6 days lands on the previous week's Monday: from
                    // Wednesday (3) that is 9 days back.
                    case DateTimePeriodType.LastWeek: {
                        dateTime2 = new DateTime(dateTime1.Year, dateTime1.Month, dateTime1.Day, 0, 0, 0);
                        int num = (int)dateTime2.DayOfWeek;
                        if (num == 0) num = 7;
                        dateTime2 = dateTime2.AddDays((double)(-(double)num - 6));
                        break;
                    }
                    case DateTimePeriodType.CurrentMonth:
                        dateTime2 = new DateTime(dateTime1.Year, dateTime1.Month, 1, 0, 0, 0);
                        break;
                    // AddMonths(-1) on the first of January gives the first of December of the
                    // previous year, so the year rolls over correctly.
                    case DateTimePeriodType.LastMonth:
                        dateTime2 = new DateTime(dateTime1.Year, dateTime1.Month, 1, 0, 0, 0);
                        dateTime2 = dateTime2.AddMonths(-1);
                        break;
                    case DateTimePeriodType.Custom:
                        return this.customFrom;
                }
                return ServiceLocator.Get().GetTimeConverter().ToServerTime(dateTime2, ServiceLocator.Get().Data.DCache, false);
            }
            // Which field is written depends on calcStyle at that moment, so calcStyle must be set
            // before the date.
            set {
                if (this.calcStyle == PanelCalcStyle.PriceRange) {
                    this.rangeFrom = value;
                    return;
                }
                this.customFrom = value;
            }
        }
        /// <summary>
        /// Mirrors RangeStart. Open periods (Today, CurrentWeek, CurrentMonth) end at the current
        /// instrument time, and closed ones end at 23:59:59 of their last day.
        /// </summary>
        public DateTime RangeEnd {
            get {
                if (this.calcStyle == PanelCalcStyle.PriceRange) return this.rangeTo;
                var dateTime1 = ServiceLocator.Get().GetTimeConverter().ToInstrumentTime(Utils.GetNow(), ServiceLocator.Get().Data.DCache);
                var dateTime = this.customTo;
                DateTime dateTime2 = dateTime;
                switch (this.periodType) {
                    case DateTimePeriodType.Today:
                        dateTime2 = dateTime1;
                        break;
                    case DateTimePeriodType.Yesterday:
                        dateTime2 = new DateTime(dateTime1.Year, dateTime1.Month, dateTime1.Day, 23, 59, 59);
                        dateTime2 = dateTime2.AddDays(-1.0);
                        break;
                    case DateTimePeriodType.CurrentWeek:
                        dateTime2 = dateTime1;
                        break;
                    // Subtracting num days reaches the previous Sunday: from Wednesday (3) that is
                    // Sunday 23:59:59 three days earlier. This ends the week that RangeStart's
                    // LastWeek case begins.
                    case DateTimePeriodType.LastWeek: {
                        dateTime2 = new DateTime(dateTime1.Year, dateTime1.Month, dateTime1.Day, 23, 59, 59);
                        int num = (int)dateTime2.DayOfWeek;
                        if (num == 0) num = 7;
                        dateTime2 = dateTime2.AddDays((double)(-(double)num));
                        break;
                    }
                    case DateTimePeriodType.CurrentMonth:
                        dateTime2 = dateTime1;
                        break;
                    // One day before the first of the current month, at 23:59:59, is the last
                    // second of the previous month whatever its length.
                    case DateTimePeriodType.LastMonth:
                        dateTime2 = new DateTime(dateTime1.Year, dateTime1.Month, 1, 23, 59, 59);
                        dateTime2 = dateTime2.AddDays(-1.0);
                        break;
                    case DateTimePeriodType.Custom:
                        return this.customTo;
                }
                return ServiceLocator.Get().GetTimeConverter().ToServerTime(dateTime2, ServiceLocator.Get().Data.DCache, false);
            }
            set {
                if (this.calcStyle == PanelCalcStyle.PriceRange) {
                    this.rangeTo = value;
                    return;
                }
                this.customTo = value;
            }
        }
        /// <summary>
        /// Only Left or Right is reported, so any other stored DockStyle reads back as Left; the
        /// setter stores the raw value.
        /// </summary>
        public DockStyle PanelDock {
            get {
                if (this.dock == DockStyle.Left || this.dock == DockStyle.Right) return this.dock;
                return DockStyle.Left;
            }
            set {
                this.dock = value;
            }
        }
        /// <summary>
        /// Defaults to PriceRange mode, hidden and docked left, with level highlighting on. All
        /// four dates start at the current time, so both ranges have zero length until set.
        /// </summary>
        public AllPricePanelSettings(ChartProperties model) {
            this.calcStyle = PanelCalcStyle.PriceRange;
            this.model = model;
            this.isVisible = false;
            this.customFrom = this.customTo = this.rangeFrom = this.rangeTo = Utils.GetNow();
            this.PanelDock = DockStyle.Left;
            this.highlightLevels = true;

            this.style = new LineStyle(System.Drawing.Color.Green, 0, 1);
            this.rangeGroup = new DateRangeStickGroup("property.AllPrice", "property.AllPrice");
        }

        /// <summary>
        /// Builds the editor entries on each read. The visibility checkbox comes first with
        /// SortIndex -1 and names the settings that depend on it, and most entries below take
        /// Enabled from isVisible combined with their own condition.
        /// </summary>
        public ArrayList Properties {
            get {
                ArrayList arrayList = new ArrayList();
                string text = "property.AllPrice";
                DynProperty dynProp = new DynProperty("panel.AllPrice.Visible", this.isVisible, 4, "property.AllPrice");
                {
                    string[] assigned = new string[9];
                    assigned[0] = "panel.AllPrice.PanelPosition";
                    assigned[1] = "panel.AllPrice.HighlightPriceLevels";
                    assigned[2] = "property.panel.AllPrice.Style";
                    assigned[3] = "panel.AllPrice.CalculatingStyle";
                    assigned[4] = "panel.AllPrice.PriceStep";
                    assigned[5] = "panel.AllPrice.CustomTotalAmount";
                    assigned[6] = "panel.AllPrice.CustomBuyAmount";
                    assigned[7] = "panel.AllPrice.CustomSellAmount";
                    assigned[8] = "panel.AllPrice.RangeSelectorColor";
                    dynProp.AssignedProperty.AddRange(assigned);
                }
                dynProp.SortIndex = -1;
                arrayList.Add((object)dynProp);
                dynProp = new DynProperty("panel.AllPrice.PanelPosition", (int)PanelDock, 185, "property.AllPrice");
                dynProp.Enabled = this.isVisible;
                dynProp.COMBOBOX_TYPE = 0;
                dynProp.ObjectVariants = new object[2] {
                      new Utils.ComboItem(Localizer.GetString("panel.AllPrice.Left"), (int)DockStyle.Left),
                      new Utils.ComboItem(Localizer.GetString("panel.AllPrice.Right"), (int)DockStyle.Right)
                    };
                dynProp.SortIndex = 5;
                arrayList.Add(dynProp);
                // With a ByValue relation the calculating style decides which assigned entry is
                // usable. The period selector carries EnabilityValue FromPeriod and KeepRange
                // carries PriceRange, and their Enabled values follow the same rule.
                dynProp = new DynProperty("panel.AllPrice.CalculatingStyle", (int)this.calcStyle, 185, "property.AllPrice");
                dynProp.Enabled = this.isVisible;
                dynProp.COMBOBOX_TYPE = 0;
                dynProp.DynPropertyRelationType = DynPropertyRelation.ByValue;
                dynProp.AssignedProperty = new List<string>
                    {
                        "property.AllPrice.CalculatingPeriod",
                        this.rangeGroup.NamePrefix + ".KeepRange"
                    };
                dynProp.ObjectVariants = new object[2] {
                      new Utils.ComboItem(Localizer.GetString("panel.AllPrice.FromPeriod"), (int)PanelCalcStyle.FromPeriod),
                      new Utils.ComboItem(Localizer.GetString("panel.AllPrice.PriceRange"), (int)PanelCalcStyle.PriceRange)
                    };
                dynProp.SortIndex = 0;
                arrayList.Add((object)dynProp);
                // Fetches the range group's entries and ties its KeepRange entry to PriceRange
                // mode. The whole list, hidden stick entries included, is then appended.
                ArrayList array = this.rangeGroup.Properties;
                dynProp = DynProperty.FindProperty(array, this.rangeGroup.NamePrefix + ".KeepRange");
                if (dynProp != null) {
                    dynProp.Enabled = this.isVisible && this.calcStyle == PanelCalcStyle.PriceRange;
                    dynProp.EnabilityValue = (int)PanelCalcStyle.PriceRange;
                    dynProp.SortIndex = 1;
                }
                arrayList.AddRange((ICollection)array);
                dynProp = new DynProperty("panel.AllPrice.HighlightPriceLevels", this.highlightLevels, 4, "property.AllPrice");
                dynProp.Enabled = this.isVisible;
                arrayList.Add((object)dynProp);
                // Lists all seven DateTimePeriodType choices. Only Custom enables the date range
                // entry, which is also limited to FromPeriod mode.
                dynProp = new DynProperty("property.AllPrice.CalculatingPeriod", (int)this.periodType, 185, text);
                dynProp.Enabled = this.isVisible && this.calcStyle == PanelCalcStyle.FromPeriod;
                dynProp.EnabilityValue = (int)PanelCalcStyle.FromPeriod;
                dynProp.SortIndex = 1;
                dynProp.COMBOBOX_TYPE = 0;
                dynProp.DynPropertyRelationType = DynPropertyRelation.ByValue;
                dynProp.AssignedProperty = new List<string>
                    { "property.AllPrice.RangeDate" };
                dynProp.ObjectVariants = new object[7] {
                      new Utils.ComboItem(Localizer.GetString("enum.DateTimePeriodType.Today"), (int)DateTimePeriodType.Today),
                      new Utils.ComboItem(Localizer.GetString("enum.DateTimePeriodType.Yesterday"), (int)DateTimePeriodType.Yesterday),
                      new Utils.ComboItem(Localizer.GetString("enum.DateTimePeriodType.CurrentWeek"), (int)DateTimePeriodType.CurrentWeek),
                      new Utils.ComboItem(Localizer.GetString("enum.DateTimePeriodType.LastWeek"), (int)DateTimePeriodType.LastWeek),
                      new Utils.ComboItem(Localizer.GetString("enum.DateTimePeriodType.CurrentMonth"), (int)DateTimePeriodType.CurrentMonth),
                      new Utils.ComboItem(Localizer.GetString("enum.DateTimePeriodType.LastMonth"), (int)DateTimePeriodType.LastMonth),
                      new Utils.ComboItem(Localizer.GetString("enum.DateTimePeriodType.Custom"), (int)DateTimePeriodType.Custom)
                    };
                arrayList.Add((object)dynProp);
                // Edits the custom dates as a pair; callBack splits the tuple back into customFrom
                // and customTo.
                dynProp = new DynProperty("property.AllPrice.RangeDate", new Tuple<DateTime, DateTime>(this.customFrom, this.customTo), 5, text);
                dynProp.SortIndex = 2;
                dynProp.Enabled = (this.isVisible && this.periodType == DateTimePeriodType.Custom && this.calcStyle == PanelCalcStyle.FromPeriod);
                dynProp.EnabilityValue = (int)DateTimePeriodType.Custom;
                dynProp.ObjectVariants = new object[1]
                    { DateTimePickerType.DateTimePicker };
                arrayList.Add((object)dynProp);
                dynProp = new DynProperty("panel.AllPrice.PriceStep", (int)this.priceStep, 185, text);
                dynProp.Enabled = this.isVisible;
                dynProp.COMBOBOX_TYPE = 0;
                dynProp.DynPropertyRelationType = DynPropertyRelation.ByValue;
                dynProp.AssignedProperty = new List<string>
                    { "panel.AllPrice.CustomStep" };
                dynProp.ObjectVariants = new object[2] {
                      new Utils.ComboItem(Localizer.GetString("panel.AllPrice.PriceStep.MinTick"), (int)PriceStepType.MinTick),
                      new Utils.ComboItem(Localizer.GetString("panel.AllPrice.PriceStep.Custom"), (int)PriceStepType.Custom)
                    };
                dynProp.SortIndex = 6;
                arrayList.Add((object)dynProp);
                // Bounds are 0.00001 to 999999999 with five decimals. When the model has a chart,
                // the chart's pip size replaces both the minimum and the step.
                dynProp = new DynProperty("panel.AllPrice.CustomStep", this.customStep, 1, text);
                dynProp.Enabled = this.isVisible;
                dynProp.Minimal = 1E-05d;
                dynProp.DecimalPlaces = 5;
                dynProp.Maximal = 999999999.0;
                dynProp.Enabled = (this.priceStep == PriceStepType.Custom);
                dynProp.EnabilityValue = (int)PriceStepType.Custom;
                dynProp.SortIndex = 8;
                if (this.model?.Chart != null) {
                    dynProp.Increment = dynProp.Minimal = (double)this.model.Chart.PipsSize;
                }
                arrayList.Add((object)dynProp);
                int decimals;
                double increment;
                // One decimal count and increment, taken from the chart's amount format, are
                // shared by the total, buy and sell amount entries.
                RectangleHelper.GetAmountFormat(this.model.Chart, out decimals, out increment, Utils.NumberFormat);
                dynProp = new DynProperty("panel.AllPrice.CustomTotalAmount", this.totalAmount, 1, text);
                dynProp.Enabled = this.isVisible;
                dynProp.Minimal = 0d;
                dynProp.Increment = increment;
                dynProp.DecimalPlaces = decimals;
                dynProp.SortIndex = 10;
                arrayList.Add((object)dynProp);
                dynProp = new DynProperty("panel.AllPrice.CustomBuyAmount", this.buyAmount, 1, text);
                dynProp.Enabled = this.isVisible;
                dynProp.Minimal = 0d;
                dynProp.Increment = increment;
                dynProp.DecimalPlaces = decimals;
                dynProp.SortIndex = 12;
                arrayList.Add((object)dynProp);
                dynProp = new DynProperty("panel.AllPrice.CustomSellAmount", this.sellAmount, 1, text);
                dynProp.Enabled = this.isVisible;
                dynProp.Minimal = 0d;
                dynProp.Increment = increment;
                dynProp.DecimalPlaces = decimals;
                dynProp.SortIndex = 14;
                arrayList.Add((object)dynProp);
                // Hands out a copy of the style, so edits reach this.style only when callBack
                // copies color, style and width back.
                dynProp = new DynProperty("property.panel.AllPrice.Style", new LineStyle(this.style.Color, this.style.Style, this.style.Width), 187, "property.AllPrice");
                dynProp.Enabled = this.isVisible;
                dynProp.SortIndex = 15;
                arrayList.Add((object)dynProp);
                return arrayList;
            }
        }
        /// <summary>
        /// Reads each known entry only when present. Enum values are taken only when boxed as int,
        /// while booleans, doubles and the line style are cast directly, so a wrong type throws.
        /// calcStyle is read before the range group, so RangeStart and RangeEnd at the end route to
        /// the right fields.
        /// </summary>
        public void callBack(ArrayList properties) {
            DynProperty dynProp = DynProperty.FindProperty(properties, "panel.AllPrice.Visible");
            if (dynProp != null) {
                this.isVisible = (bool)dynProp.Value;
            }
            dynProp = DynProperty.FindProperty(properties, "panel.AllPrice.PanelPosition");
            if (dynProp != null && dynProp.Value is int) {
                this.PanelDock = (DockStyle)(int)dynProp.Value;
            }
            dynProp = DynProperty.FindProperty(properties, "panel.AllPrice.CalculatingStyle");
            if (dynProp != null && dynProp.Value is int) {
                this.calcStyle = (PanelCalcStyle)(int)dynProp.Value;
            }
            dynProp = DynProperty.FindProperty(properties, "panel.AllPrice.HighlightPriceLevels");
            if (dynProp != null) {
                this.highlightLevels = (bool)dynProp.Value;
            }
            dynProp = DynProperty.FindProperty(properties, "property.AllPrice.CalculatingPeriod");
            if (dynProp != null && dynProp.Value is int) {
                this.periodType = (DateTimePeriodType)(int)dynProp.Value;
            }
            dynProp = DynProperty.FindProperty(properties, "property.AllPrice.RangeDate");
            if (dynProp != null) {
                var tuple =
                    dynProp.Value as Tuple<DateTime, DateTime>;
                if (tuple != null) {
                    this.customFrom = tuple.Item1;
                    this.customTo = tuple.Item2;
                }
            }
            dynProp = DynProperty.FindProperty(properties, "panel.AllPrice.PriceStep");
            if (dynProp != null && dynProp.Value is int) {
                this.PriceStep = (PriceStepType)(int)dynProp.Value;
            }
            dynProp = DynProperty.FindProperty(properties, "panel.AllPrice.CustomStep");
            if (dynProp != null) {
                this.customStep = (double)dynProp.Value;
            }
            dynProp = DynProperty.FindProperty(properties, "panel.AllPrice.CustomTotalAmount");
            if (dynProp != null) {
                this.totalAmount = (double)dynProp.Value;
            }
            dynProp = DynProperty.FindProperty(properties, "panel.AllPrice.CustomBuyAmount");
            if (dynProp != null) {
                this.buyAmount = (double)dynProp.Value;
            }
            dynProp = DynProperty.FindProperty(properties, "panel.AllPrice.CustomSellAmount");
            if (dynProp != null) {
                this.sellAmount = (double)dynProp.Value;
            }
            dynProp = DynProperty.FindProperty(properties, "property.panel.AllPrice.Style");
            if (dynProp != null) {
                var lineStyle =
                    (LineStyle)dynProp.Value;
                this.style.Color = lineStyle.Color;
                this.style.Style = lineStyle.Style;
                this.style.Width = lineStyle.Width;
            }
            // After the sticks are restored, in PriceRange mode their Data values are read as
            // DateTime ticks and stored as the range. With fewer or more than two sticks the range
            // stays as it was.
            if (this.rangeGroup != null) {
                this.rangeGroup.callBack(properties);
                if (this.calcStyle == PanelCalcStyle.PriceRange && this.rangeGroup.TryGetRange(out double low, out double high)) {
                    this.RangeStart = new DateTime((long)low);
                    this.RangeEnd = new DateTime((long)high);
                }
            }
        }
    }

    public partial class TimeAndSalesPanelSettings : IChartItem {
        /// <summary>
        /// Same coercion as the price panel: any value other than Left or Right reads back as Left.
        /// </summary>
        public DockStyle PanelDock {
            get {
                if (this.dock == DockStyle.Left || this.dock == DockStyle.Right) return this.dock;
                return DockStyle.Left;
            }
            set {
                this.dock = value;
            }
        }
        /// <summary>
        /// Defaults to hidden, docked right and showing trades, with its own range group under the
        /// ChartTSGroup prefix.
        /// </summary>
        public TimeAndSalesPanelSettings() {
            this.isVisible = false;
            this.PanelDock = DockStyle.Right;
            this.mode = TimeAndSalesMode.Trades;
            this.rendererSettings = new RendererSettings();
            this.rangeGroup = new DateRangeStickGroup("property.ChartTSGroup", "property.ChartTSGroup");
        }

        /// <summary>
        /// Each present entry is cast directly with no type check, so an entry with an unexpected
        /// value type throws. The dock goes through PanelDock, so it reads back as Left unless it
        /// is Left or Right. The range group then restores its own entries from the same list.
        /// </summary>
        public void callBack(ArrayList properties) {
            DynProperty dynProp =
                DynProperty.FindProperty(properties, "chart.timeAndSalesBarAnalysis.Visible");
            if (dynProp != null) {
                this.isVisible = (bool)dynProp.Value;
            }
            dynProp = DynProperty.FindProperty(properties, "enum.TimeAndSalesMode");
            if (dynProp != null) {
                this.mode = (TimeAndSalesMode)dynProp.Value;
            }
            dynProp = DynProperty.FindProperty(properties, "chart.timeAndSalesBarAnalysis.panelPosition");
            if (dynProp != null) {
                this.PanelDock = (DockStyle)dynProp.Value;
            }
            if (this.rangeGroup != null) {
                this.rangeGroup.callBack(properties);
            }
        }
    }
}
