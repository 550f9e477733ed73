/*
 * Two chart tool groups are held here, each exposing its settings as a flat ArrayList of
 * PropertyItem entries and reading edited values back in callBack. AllPriceGroup stores a
 * calculating style, a price step and custom amounts, and turns a named period (today, last week
 * and so on) into a start and end time through RangeStart and RangeEnd. These convert the current
 * server time to local time, pick calendar boundaries, then convert the result back to server
 * time. TimeAndSalesGroup holds a mode and a panel side. Both groups merge the entries of their
 * DateRangeSettings into their own list and let it read its own values back in callBack.
 */
namespace Charting
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Forms;
	using com.TalnoNor.Trading.controls.AdvancedStyle;
	using ChartStyles;

    public partial class AllPriceGroup : ChildTool
    {
        /// <summary>
        /// Setting the value it already holds returns early and leaves the field as it is.
        /// </summary>
        public PriceStepMode PriceStep
        {
            get
            {
                return this.priceStep;
            }
            set
            {
                // callBack assigns through this property, so an unchanged step from the editor is
                // skipped here.
                if (this.priceStep == value)
                {
                    return;
                }
                this.priceStep = value;
            }
        }
        /// <summary>
        /// In PriceRange style this returns the stored priceRangeStart as is. Otherwise it builds
        /// the start of calculatingPeriod from local calendar boundaries and returns it in server
        /// time.
        /// </summary>
        public DateTime RangeStart
        {
            get
            {
                // PriceRange style bypasses the period logic and the time zone conversion
                // entirely.
                if (this.calculatingStyle == CalculatingStyle.PriceRange)
                {
                    return this.priceRangeStart;
                }
                // The current server time is moved into local time first, so that day, week and
                // month boundaries fall on local midnights.
                DateTime dcache = Charting.AppContext.Instance.GetSettings().ToLocalTime(com.TalnoNor.Trading.util.Utils.ServerTime, UserSession.Current.DCache);
                // periodStart is the fallback for any period value the switch does not list; that
                // fallback is still converted to server time below.
                DateTime result = this.periodStart;
                int dayOfWeek;
                switch (this.calculatingPeriod)
                {
                    case DateTimePeriodType.Today:
                        // Local midnight of the current day, with the time of day dropped.
                        result = new DateTime(dcache.Year, dcache.Month, dcache.Day, 0, 0, 0);
                        break;
                    case DateTimePeriodType.Yesterday:
                        result = new DateTime(dcache.Year, dcache.Month, dcache.Day, 0, 0, 0);
                        result = result.AddDays(-1.0);
                        break;
                    case DateTimePeriodType.CurrentWeek:
                        result = new DateTime(dcache.Year, dcache.Month, dcache.Day, 0, 0, 0);
                        // DayOfWeek counts Sunday as 0, so Sunday is remapped to 7 to make weeks
                        // run Monday to Sunday.
                        dayOfWeek = (int)result.DayOfWeek;
                        // Without the remap, a Sunday would give AddDays(1) in CurrentWeek and
                        // point to the next Monday instead of the one six days back.
                        if (dayOfWeek == 0)
                        {
                            dayOfWeek = 7;
                        }
                        // This offset is applied to the zone-adjusted midnight built above.
                        result = result.AddDays((double)(-dayOfWeek + 1));
                        break;
                    case DateTimePeriodType.LastWeek:
                        result = new DateTime(dcache.Year, dcache.Month, dcache.Day, 0, 0, 0);
                        dayOfWeek = (int)result.DayOfWeek;
                        if (dayOfWeek == 0)
                        {
                            dayOfWeek = 7;
                        }
                        // Going back dayOfWeek - 1 days reaches this Monday, and 7 more reaches
                        // last Monday. For a Wednesday (3) this is -9; for a Sunday (7) it is -13.
                        result = result.AddDays((double)(-dayOfWeek - 6));
                        break;
                    case DateTimePeriodType.CurrentMonth:
                        // Midnight on the first day of the current local month.
                        result = new DateTime(dcache.Year, dcache.Month, 1, 0, 0, 0);
                        break;
                    case DateTimePeriodType.LastMonth:
                        result = new DateTime(dcache.Year, dcache.Month, 1, 0, 0, 0);
                        // AddMonths crosses year ends, so a January date gives the first of
                        // December of the previous year.
                        result = result.AddMonths(-1);
                        break;
                    case DateTimePeriodType.Custom:
                        // A custom start is returned without conversion, so periodStart is taken
                        // to be in server time already.
                        return this.periodStart;
                }
                // The local boundary computed above goes back to server time, the same clock as
                // the stored periods and ServerTime.
                return Charting.AppContext.Instance.GetSettings().ToServerTime(result, UserSession.Current.DCache, false);
            }
            // The setter writes the price range pair in PriceRange style and the period pair
            // otherwise. In FromPeriod style the getter only reads periodStart back for Custom or
            // an unlisted period.
            set
            {
                if (this.calculatingStyle == CalculatingStyle.PriceRange)
                {
                    this.priceRangeStart = value;
                    return;
                }
                this.periodStart = value;
            }
        }
        /// <summary>
        /// Mirrors RangeStart. Open periods (Today, CurrentWeek, CurrentMonth) end at the current
        /// local time, and closed ones end at 23:59:59 on their last local day.
        /// </summary>
        public DateTime RangeEnd
        {
            get
            {
                if (this.calculatingStyle == CalculatingStyle.PriceRange)
                {
                    return this.priceRangeEnd;
                }
                DateTime dcache = Charting.AppContext.Instance.GetSettings().ToLocalTime(com.TalnoNor.Trading.util.Utils.ServerTime, UserSession.Current.DCache);
                DateTime dateTime = this.periodEnd;
                switch (this.calculatingPeriod)
                {
                    case DateTimePeriodType.Today:
                        // Today ends now rather than at midnight, so the range never reaches into
                        // the future.
                        dateTime = dcache;
                        break;
                    case DateTimePeriodType.Yesterday:
                        // The time is set to 23:59:59 before stepping back a day, so yesterday's
                        // range covers its whole final second.
                        dateTime = new DateTime(dcache.Year, dcache.Month, dcache.Day, 23, 59, 59);
                        dateTime = dateTime.AddDays(-1.0);
                        break;
                    case DateTimePeriodType.CurrentWeek:
                        dateTime = dcache;
                        break;
                    case DateTimePeriodType.LastWeek:
                        dateTime = new DateTime(dcache.Year, dcache.Month, dcache.Day, 23, 59, 59);
                        // Sunday is remapped to 7 here too, so the step back always lands on a
                        // Sunday.
                        int dayOfWeek = (int)dateTime.DayOfWeek;
                        if (dayOfWeek == 0)
                        {
                            dayOfWeek = 7;
                        }
                        // Stepping back dayOfWeek days from today reaches last Sunday at 23:59:59.
                        // A Wednesday (3) goes back 3 days; a Sunday (7) goes back a full week.
                        dateTime = dateTime.AddDays((double)(-dayOfWeek));
                        break;
                    case DateTimePeriodType.CurrentMonth:
                        dateTime = dcache;
                        break;
                    case DateTimePeriodType.LastMonth:
                        // Day 1 at 23:59:59 minus one day gives the last day of the previous
                        // month, whatever its length; from any March date this gives the last day
                        // of February.
                        dateTime = new DateTime(dcache.Year, dcache.Month, 1, 23, 59, 59);
                        dateTime = dateTime.AddDays(-1.0);
                        break;
                    case DateTimePeriodType.Custom:
                        // A custom end is returned without conversion, like the custom start.
                        return this.periodEnd;
                }
                // The local boundary goes back to server time, matching RangeStart.
                return Charting.AppContext.Instance.GetSettings().ToServerTime(dateTime, UserSession.Current.DCache, false);
            }
            // Stores into the pair chosen by calculatingStyle at the moment of the call, so the
            // style must be set before the range.
            set
            {
                if (this.calculatingStyle == CalculatingStyle.PriceRange)
                {
                    this.priceRangeEnd = value;
                    return;
                }
                this.periodEnd = value;
            }
        }
        /// <summary>
        /// The getter only ever yields Left or Right. Any other stored DockStyle (None, Top, Fill
        /// and so on) reads back as Left, while the setter stores the raw value.
        /// </summary>
        public DockStyle PanelPosition
        {
            get
            {
                if (this.panelPosition == DockStyle.Left || this.panelPosition == DockStyle.Right)
                {
                    return this.panelPosition;
                }
                return DockStyle.Left;
            }
            set
            {
                this.panelPosition = value;
            }
        }
        /// <summary>
        /// Starts hidden in PriceRange style, with every start and end time set to one read of the
        /// current server time, so each range begins empty.
        /// </summary>
        public AllPriceGroup(ChartSettings model)
        {
            this.calculatingStyle = CalculatingStyle.PriceRange;
            this.chartSettings = model;
            this.visible = false;
            // The chained assignment reads ServerTime once, so all four fields get the same
            // instant.
            this.periodStart = (this.periodEnd = (this.priceRangeStart = (this.priceRangeEnd = com.TalnoNor.Trading.util.Utils.ServerTime)));
            this.PanelPosition = DockStyle.Left;
            this.highlightPriceLevels = true;
            // The arguments follow the order used in Properties: colour green, dash style 0 and
            // width 1.
            this.style = new LineStyle(Color.Green, 0, 1);
            // The DateRangeSettings prefix comes from the first argument. Properties and callBack
            // find its KeepRange entry under that prefix.
            this.dateRange = new DateRangeSettings("property.AllPrice", "property.AllPrice");
        }


        /// <summary>
        /// A new list of PropertyItem objects is built on every read, so editing the list does not
        /// change this object until callBack is given the list. The visible flag and the selected
        /// modes decide which entries are shown.
        /// </summary>
        public ArrayList Properties
        {
            get
            {
                ArrayList arrayList = new ArrayList();
                // text holds the same category string as the literal used on the other entries;
                // both forms put entries into the same group.
                string text = "property.AllPrice";
                // The visibility switch is the parent entry. Its Children name the keys of the
                // entries it controls.
                PropertyItem item = new PropertyItem("panel.AllPrice.Visible", this.visible, 4, "property.AllPrice")
                {
                    JsonIndex = -1
                };
                item.Children.AddRange(new string[]
                {
                    "panel.AllPrice.PanelPosition",
                    "panel.AllPrice.HighlightPriceLevels",
                    "property.panel.AllPrice.Style",
                    "panel.AllPrice.CalculatingStyle",
                    "panel.AllPrice.PriceStep",
                    "panel.AllPrice.CustomTotalAmount",
                    "panel.AllPrice.CustomBuyAmount",
                    "panel.AllPrice.CustomSellAmount",
                    "panel.AllPrice.RangeSelectorColor"
                });
                arrayList.Add(item);
                // The value is read through PanelPosition, so the editor only ever sees Left or
                // Right, matching its two combo choices.
                item = new PropertyItem("panel.AllPrice.PanelPosition", (int)this.PanelPosition, 185, "property.AllPrice")
                                {
                                    IsVisible = this.visible,
                                    Scope = 0,
                                    ArgAsObject = new object[]
	{
		new com.TalnoNor.Trading.util.Utils.ComboItem(Localization2.Translate("panel.AllPrice.Left"), (int)DockStyle.Left),
		new com.TalnoNor.Trading.util.Utils.ComboItem(Localization2.Translate("panel.AllPrice.Right"), (int)DockStyle.Right)
	},
                                    JsonIndex = 5
                                };
                arrayList.Add(item);
                // The combo values 0 and 1 stand for FromPeriod and PriceRange, and callBack casts
                // the chosen int straight back to CalculatingStyle.
                item = new PropertyItem("panel.AllPrice.CalculatingStyle", (int)this.calculatingStyle, 185, "property.AllPrice")
                                {
                                    IsVisible = this.visible,
                                    Scope = 0,
                                    EditorKind = PropertyEditorKind.ComboBox,
                                    Children = new ArrayList
	{
		"property.AllPrice.CalculatingPeriod",
		this.dateRange.PropertyPrefix + ".KeepRange"
	},
                                    ArgAsObject = new object[]
	{
		new com.TalnoNor.Trading.util.Utils.ComboItem(Localization2.Translate("panel.AllPrice.FromPeriod"), 0),
		new com.TalnoNor.Trading.util.Utils.ComboItem(Localization2.Translate("panel.AllPrice.PriceRange"), 1)
	},
                                    JsonIndex = 0
                                };
                arrayList.Add(item);
                // The date range entries are fetched once and changed in place before they are
                // added, so the changes to KeepRange travel with the list.
                ArrayList properties = this.dateRange.Properties;
                // A null result, meaning the key is not in the list, leaves the date range entries
                // unchanged.
                item = PropertyItem.Find(properties, this.dateRange.PropertyPrefix + ".KeepRange");
                if (item != null)
                {
                    // KeepRange only matters for a price range, so it is hidden in FromPeriod
                    // style.
                    item.IsVisible = (this.visible && this.calculatingStyle == CalculatingStyle.PriceRange);
                    item.DefaultValue = 1;
                    item.JsonIndex = 1;
                }
                // All of the date range entries are added after the calculating style entry,
                // including KeepRange with its changed settings.
                arrayList.AddRange(properties);
                // No JsonIndex is set on this entry.
                item = new PropertyItem("panel.AllPrice.HighlightPriceLevels", this.highlightPriceLevels, 4, "property.AllPrice")
                                {
                                    IsVisible = this.visible
                                };
                arrayList.Add(item);
                // Shown only in FromPeriod style. The combo values 0 to 6 follow the order Today,
                // Yesterday, CurrentWeek, LastWeek, CurrentMonth, LastMonth and Custom that
                // RangeStart and RangeEnd switch on.
                item = new PropertyItem("property.AllPrice.CalculatingPeriod", (int)this.calculatingPeriod, 185, text)
                {
                    IsVisible = (this.visible && this.calculatingStyle == CalculatingStyle.FromPeriod),
                    DefaultValue = 0,
                    JsonIndex = 1,
                    Scope = 0,
                    EditorKind = PropertyEditorKind.ComboBox,
                    Children = new ArrayList
	{
		"property.AllPrice.RangeDate"
	},
                    ArgAsObject = new object[]
	{
		new com.TalnoNor.Trading.util.Utils.ComboItem(Localization2.Translate("enum.DateTimePeriodType.Today"), 0),
		new com.TalnoNor.Trading.util.Utils.ComboItem(Localization2.Translate("enum.DateTimePeriodType.Yesterday"), 1),
		new com.TalnoNor.Trading.util.Utils.ComboItem(Localization2.Translate("enum.DateTimePeriodType.CurrentWeek"), 2),
		new com.TalnoNor.Trading.util.Utils.ComboItem(Localization2.Translate("enum.DateTimePeriodType.LastWeek"), 3),
		new com.TalnoNor.Trading.util.Utils.ComboItem(Localization2.Translate("enum.DateTimePeriodType.CurrentMonth"), 4),
		new com.TalnoNor.Trading.util.Utils.ComboItem(Localization2.Translate("enum.DateTimePeriodType.LastMonth"), 5),
		new com.TalnoNor.Trading.util.Utils.ComboItem(Localization2.Translate("enum.DateTimePeriodType.Custom"), 6)
	}
                };
                arrayList.Add(item);
                // The editor gets periodStart and periodEnd as a Tuple, and callBack reads the
                // same Tuple shape back. It is shown only when the period is Custom in FromPeriod
                // style.
                item = new PropertyItem("property.AllPrice.RangeDate", new Tuple<DateTime, DateTime>(this.periodStart, this.periodEnd), 5, text)
                {
                    JsonIndex = 2,
                    IsVisible = (this.visible && this.calculatingPeriod == DateTimePeriodType.Custom && this.calculatingStyle == CalculatingStyle.FromPeriod),
                    DefaultValue = 6,
                    ArgAsObject = new object[]
	{
		DateTimePickerType.Range
	}
                };
                arrayList.Add(item);
                // Value 0 picks the minimum tick and 1 a custom step. The CustomStep entry is
                // listed as its child.
                item = new PropertyItem("panel.AllPrice.PriceStep", (int)this.priceStep, 185, text)
                                {
                                    IsVisible = this.visible,
                                    Scope = 0,
                                    EditorKind = PropertyEditorKind.ComboBox,
                                    Children = new ArrayList
	{
		"panel.AllPrice.CustomStep"
	},
                                    ArgAsObject = new object[]
	{
		new com.TalnoNor.Trading.util.Utils.ComboItem(Localization2.Translate("panel.AllPrice.PriceStep.MinTick"), 0),
		new com.TalnoNor.Trading.util.Utils.ComboItem(Localization2.Translate("panel.AllPrice.PriceStep.Custom"), 1)
	},
                                    JsonIndex = 6
                                };
                arrayList.Add(item);

                // The step value is capped at 9.99999999E+08 with five decimal places. The minimum
                // of 1E-05 holds only when no instrument is known.
                item = new PropertyItem("panel.AllPrice.CustomStep", this.customStep, 1, text)
                                {
                                    IsVisible = this.visible
                                };
                item.MinValue = 1E-05;
                item.DecimalPlaces = 5;
                item.MaxValue = 9.99999999E+08;
                // This replaces the IsVisible set in the initializer, so the custom step shows
                // only when the panel is visible and PriceStep is Custom.
                item.IsVisible = (this.visible && this.priceStep == PriceStepMode.Custom);
                item.DefaultValue = 1;
                item.JsonIndex = 8;
                int pipsNumbersAfterDecimal;
                double pipsSize;
                // When an instrument is present, the minimum and the spin increment both become
                // its minimum pips size, so a custom step cannot go below one tick.
                if (((this.chartSettings != null) ? this.chartSettings.Instrument : null) != null)
                {
                    double minimumStep = (double)this.chartSettings.Instrument.MinimumPipsSize(false);
                    item.MinValue = minimumStep;
                    item.Increment = minimumStep;
                }
                arrayList.Add(item);
                pipsNumbersAfterDecimal = 2;
                pipsSize = 0.01;
                // Precision and increment for the amount fields come from the instrument through
                // this helper, which fills both out values.
                ChartDrawingUtils.GetPrecisionAndIncrement(this.chartSettings.Instrument, out pipsNumbersAfterDecimal, out pipsSize, global::com.TalnoNor.Trading.cache.ProductType.General);
                // The total, buy and sell amounts share one setup: non-negative, stepping by the
                // instrument increment, with its number of decimal places.
                item = new PropertyItem("panel.AllPrice.CustomTotalAmount", this.customTotalAmount, 1, text)
                                {
                                    IsVisible = this.visible
                                };
                item.MinValue = 0.0;
                item.Increment = pipsSize;
                item.DecimalPlaces = pipsNumbersAfterDecimal;
                item.JsonIndex = 10;
                arrayList.Add(item);
                item = new PropertyItem("panel.AllPrice.CustomBuyAmount", this.customBuyAmount, 1, text)
                                {
                                    IsVisible = this.visible
                                };
                item.MinValue = 0.0;
                item.Increment = pipsSize;
                item.DecimalPlaces = pipsNumbersAfterDecimal;
                item.JsonIndex = 12;
                arrayList.Add(item);
                item = new PropertyItem("panel.AllPrice.CustomSellAmount", this.customSellAmount, 1, text)
                                {
                                    IsVisible = this.visible
                                };
                item.MinValue = 0.0;
                item.Increment = pipsSize;
                item.DecimalPlaces = pipsNumbersAfterDecimal;
                item.JsonIndex = 14;
                arrayList.Add(item);
                // The editor gets a new LineStyle built from the current fields, so edits reach
                // this.style only when callBack copies them back.
                item = new PropertyItem("property.panel.AllPrice.Style", new LineStyle(this.style.lineColor, this.style.dashStyle, this.style.width), 187, "property.AllPrice")
                {
                    IsVisible = this.visible,
                    JsonIndex = 15
                };
                arrayList.Add(item);
                return arrayList;
            }
        }
        /// <summary>
        /// Applies an edited list back onto this group. Each key is looked up on its own, and a
        /// missing key leaves its field unchanged, so a partial list is accepted.
        /// </summary>
        public void callBack(ArrayList properties)
        {
            PropertyItem item = PropertyItem.Find(properties, "panel.AllPrice.Visible");
            if (item != null)
            {
                // The unboxing cast needs a boxed bool; a value of any other type throws here.
                this.visible = (bool)item.Value;
            }
            item = PropertyItem.Find(properties, "panel.AllPrice.PanelPosition");
            // Entries stored as enums are applied only when the value is a boxed int. A value of
            // any other type is skipped without an error.
            if (item != null && item.Value is int)
            {
                this.PanelPosition = (DockStyle)((int)item.Value);
            }
            item = PropertyItem.Find(properties, "panel.AllPrice.CalculatingStyle");
            if (item != null && item.Value is int)
            {
                // The style is read before the date range step at the end, which uses the newly
                // chosen style.
                this.calculatingStyle = (CalculatingStyle)((int)item.Value);
            }
            item = PropertyItem.Find(properties, "panel.AllPrice.HighlightPriceLevels");
            if (item != null)
            {
                this.highlightPriceLevels = (bool)item.Value;
            }
            item = PropertyItem.Find(properties, "property.AllPrice.CalculatingPeriod");
            if (item != null && item.Value is int)
            {
                this.calculatingPeriod = (DateTimePeriodType)((int)item.Value);
            }
            item = PropertyItem.Find(properties, "property.AllPrice.RangeDate");
            if (item != null)
            {
                // A value that is not a Tuple of two DateTimes is ignored, so the stored custom
                // period survives.
                Tuple<DateTime, DateTime> tuple = item.Value as Tuple<DateTime, DateTime>;
                if (tuple != null)
                {
                    this.periodStart = tuple.Item1;
                    this.periodEnd = tuple.Item2;
                }
            }
            item = PropertyItem.Find(properties, "panel.AllPrice.PriceStep");
            if (item != null && item.Value is int)
            {
                // Assigned through the property, so an unchanged step is a no-op.
                this.PriceStep = (PriceStepMode)((int)item.Value);
            }
            item = PropertyItem.Find(properties, "panel.AllPrice.CustomStep");
            if (item != null)
            {
                // The double fields are unboxed without a type check, so the value must be a boxed
                // double; an int here would throw.
                this.customStep = (double)item.Value;
            }
            item = PropertyItem.Find(properties, "panel.AllPrice.CustomTotalAmount");
            if (item != null)
            {
                this.customTotalAmount = (double)item.Value;
            }
            item = PropertyItem.Find(properties, "panel.AllPrice.CustomBuyAmount");
            if (item != null)
            {
                this.customBuyAmount = (double)item.Value;
            }
            item = PropertyItem.Find(properties, "panel.AllPrice.CustomSellAmount");
            if (item != null)
            {
                this.customSellAmount = (double)item.Value;
            }
            item = PropertyItem.Find(properties, "property.panel.AllPrice.Style");
            if (item != null)
            {
                // The colour, dash style and width are copied into the existing style object
                // instead of replacing it, so other holders of this.style see the new values.
                LineStyle lineStyle = (LineStyle)item.Value;
                this.style.lineColor = lineStyle.lineColor;
                this.style.dashStyle = lineStyle.dashStyle;
                this.style.width = lineStyle.width;
            }
            // The date range reads its own entries first, and only then is its range read back.
            if (this.dateRange != null)
            {
                this.dateRange.callBack(properties);
                double rangeStart;
                double rangeEnd;
                // In FromPeriod style any range from the date range is ignored, and the period
                // fields stay as callBack set them above.
                if (this.calculatingStyle == CalculatingStyle.PriceRange && this.dateRange.TryGetRange(out rangeStart, out rangeEnd))
                {
                    // TryGetRange returns the times as tick counts held in doubles. They are cast
                    // to long and set through RangeStart and RangeEnd, which in PriceRange style
                    // write priceRangeStart and priceRangeEnd.
                    this.RangeStart = new DateTime((long)rangeStart);
                    this.RangeEnd = new DateTime((long)rangeEnd);
                }
            }
        }

        #region Fields

        public bool AdditionalValuesVisible { get; set; }
        /// <summary>
        /// Picks which window RangeStart and RangeEnd compute when the style is FromPeriod.
        /// </summary>
        protected internal DateTimePeriodType calculatingPeriod;
        /// <summary>
        /// Gives the instrument that sets the step minimum, the increment and the precision in
        /// Properties.
        /// </summary>
        protected internal ChartSettings chartSettings;
        protected internal double customBuyAmount;
        protected internal double customSellAmount;
        protected internal double customStep;
        protected internal double customTotalAmount;
        /// <summary>
        /// Supplies the KeepRange and other date range entries, and in PriceRange style the range
        /// read back in callBack.
        /// </summary>
        protected internal DateRangeSettings dateRange;
        protected internal bool highlightPriceLevels;
        protected internal DockStyle panelPosition;
        /// <summary>
        /// The custom period pair, edited through RangeDate and returned unconverted when the
        /// period is Custom.
        /// </summary>
        protected internal DateTime periodEnd;
        protected internal DateTime periodStart;
        /// <summary>
        /// The price range pair, read and written by RangeStart and RangeEnd only in PriceRange
        /// style.
        /// </summary>
        protected internal DateTime priceRangeEnd;
        protected internal DateTime priceRangeStart;
        /// <summary>
        /// One instance that callBack updates field by field and Properties copies for editing.
        /// </summary>
        protected internal LineStyle style;
        /// <summary>
        /// Gates the IsVisible of every entry below the visibility switch.
        /// </summary>
        protected internal bool visible;

        #endregion

        #region Fields the code above uses

        /// <summary>
        /// Read by Properties to decide whether the custom step entry is shown.
        /// </summary>
        protected internal PriceStepMode priceStep;

        #endregion
    }

    public partial class TimeAndSalesGroup : ChildTool
    {
        /// <summary>
        /// As in AllPriceGroup, only Left or Right is ever returned, and any other stored value
        /// reads as Left.
        /// </summary>
        public DockStyle PanelPosition
        {
            get
            {
                if (this.panelPosition == DockStyle.Left || this.panelPosition == DockStyle.Right)
                {
                    return this.panelPosition;
                }
                return DockStyle.Left;
            }
            set
            {
                this.panelPosition = value;
            }
        }
        /// <summary>
        /// Starts hidden on the right in Single mode, with its own render settings and a date range
        /// under the property.ChartTSGroup prefix.
        /// </summary>
        public TimeAndSalesGroup()
        {
            this.visible = false;
            this.PanelPosition = DockStyle.Right;
            this.mode = TimeAndSalesMode.Single;
            this.renderSettings = new RenderSettings();
            this.dateRange = new DateRangeSettings("property.ChartTSGroup", "property.ChartTSGroup");
        }
        /// <summary>
        /// Builds a new list on each read: the visibility switch, the mode, the date range entries
        /// and the panel side.
        /// </summary>
        public ArrayList Properties
        {
            get
            {
                ArrayList arrayList = new ArrayList();
                // Parent switch; its JsonIndex is 0, and the mode entry after it uses 1.
                PropertyItem item = new PropertyItem("chart.timeAndSalesBarAnalysis.Visible", this.visible, 4, "property.ChartTSGroup");
                item.Children.AddRange(new string[]
                {
				"enum.TimeAndSalesMode",
				"chart.timeAndSalesBarAnalysis.panelPosition",
				"property.chart.timeAndSalesBarAnalysis.barHoveringStyle",
				"property.chart.timeAndSalesBarAnalysis.barSelectionStyle"
			});
                item.JsonIndex = 0;
                arrayList.Add(item);
                // Mode values are the int values of TimeAndSalesMode, and callBack unboxes them
                // straight back into the enum.
                item = new PropertyItem("enum.TimeAndSalesMode", (int)this.mode, 185, "property.ChartTSGroup")
                                {
                                    IsVisible = this.visible,
                                    JsonIndex = 1,
                                    Scope = 0,
				ArgAsObject = new com.TalnoNor.Trading.util.Utils.ComboItem[]
				{
					new com.TalnoNor.Trading.util.Utils.ComboItem(Localization2.Translate("enum.TimeAndSalesMode.Single"), (int)TimeAndSalesMode.Single),
					new com.TalnoNor.Trading.util.Utils.ComboItem(Localization2.Translate("enum.TimeAndSalesMode.PriceRange"), (int)TimeAndSalesMode.PriceRange)
				},
                                    EditorKind = PropertyEditorKind.RadioButtons,
                                    Children = new ArrayList
				{
					"chart.timeAndSalesBarAnalysis.dateRangeColor",
					"property.chart.timeAndSalesBarAnalysis.barSelectionStyle",
					"property.chart.timeAndSalesBarAnalysis.barSelectionStyle",
					"property.chart.timeAndSalesBarAnalysis.barHoveringStyle",
					this.dateRange.PropertyPrefix + ".KeepRange"
				}
                };
                // This replaces the RadioButtons editor set in the initializer, so the mode is
                // edited as a combo box.
                item.EditorKind = PropertyEditorKind.ComboBox;
                arrayList.Add(item);
                // As in AllPriceGroup, KeepRange is changed in place before the date range entries
                // join the list.
                ArrayList properties = this.dateRange.Properties;
                item = PropertyItem.Find(properties, this.dateRange.PropertyPrefix + ".KeepRange");
                if (item != null)
                {
                    // KeepRange is shown only in PriceRange mode and only while the group is
                    // visible.
                    item.IsVisible = (this.visible && this.mode == TimeAndSalesMode.PriceRange);
                    item.DefaultValue = 1;
                    item.JsonIndex = 2;
                }
                arrayList.AddRange(properties);
                // The value is read through PanelPosition, so only Left or Right reaches the
                // combo.
                item = new PropertyItem("chart.timeAndSalesBarAnalysis.panelPosition", (int)this.PanelPosition, 185, "property.ChartTSGroup")
                                {
                                    IsVisible = this.visible,
                                    JsonIndex = 5,
                                    Scope = 0,
                                    ArgAsObject = new object[]
	{
		new com.TalnoNor.Trading.util.Utils.ComboItem(Localization2.Translate("property.DockStyle.Left"), (int)DockStyle.Left),
		new com.TalnoNor.Trading.util.Utils.ComboItem(Localization2.Translate("property.DockStyle.Right"), (int)DockStyle.Right)
	}
                };
                arrayList.Add(item);
                return arrayList;
            }
        }
        /// <summary>
        /// Applies edited values. Missing keys leave their fields unchanged, and nothing is
        /// type-checked, so each value must have the type its cast expects.
        /// </summary>
        public void callBack(ArrayList properties)
        {
            PropertyItem item = PropertyItem.Find(properties, "chart.timeAndSalesBarAnalysis.Visible");
            if (item != null)
            {
                this.visible = (bool)item.Value;
            }
            item = PropertyItem.Find(properties, "enum.TimeAndSalesMode");
            if (item != null)
            {
                // Unboxing to the enum accepts a boxed int or a boxed TimeAndSalesMode; any other
                // type throws.
                this.mode = (TimeAndSalesMode)item.Value;
            }
            item = PropertyItem.Find(properties, "chart.timeAndSalesBarAnalysis.panelPosition");
            if (item != null)
            {
                // Assigned through the property, so a side other than Left or Right is stored but
                // reads back as Left.
                this.PanelPosition = (DockStyle)item.Value;
            }
            // Only the date range's own entries are applied here; unlike AllPriceGroup, no time
            // range is read back from it.
            if (this.dateRange != null)
            {
                this.dateRange.callBack(properties);
            }
        }

        #region Fields

        protected internal DateRangeSettings dateRange;
        protected internal DockStyle panelPosition;
        /// <summary>
        /// Created in the constructor, so it is never null after construction.
        /// </summary>
        protected internal RenderSettings renderSettings;
        protected internal bool visible;

        #endregion
    }
}
