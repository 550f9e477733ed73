/*
 * Holds the time-scale settings: separator colours, pen widths, separator visibility and the grid
 * and time-scale colours, all initially taken from the current theme. Each separator kind (day,
 * week, month, year) keeps a colour, a width, a line pen and a label pen, and the property setters
 * keep these in step. Properties adds grid, colour and separator entries to the base list for a
 * property editor. callBack reads the edited list back into the same fields. ThemeChanged
 * reapplies theme colours and fonts through the same setters.
 */
using System.Collections;
using System.Drawing;
using com.TalnoNor.Trading.util;
using AppCore;
using Localization;
using Image = System.Drawing.Image;

namespace Charting
{
	public partial class TimeScaleSettings : PriceScaleRendererSettings
	{
		public System.Drawing.Color DaySeparatorColor
		{
			get { return daySeparatorColor; }
			// Changes the colour of the existing line pen and label pen in place, so every holder
			// of these pens sees the new colour. The width setters instead replace the line pen
			// with the pen returned by Utils.WithWidth.
			set 
			{ 
				daySeparatorColor = value;
				daySeparatorPen.Color = daySeparatorColor;
				dayLabelPen.Color = daySeparatorColor;
			}
		}

		public System.Drawing.Color WeekSeparatorColor
		{
			get { return weekSeparatorColor; }
			set 
			{ 
				weekSeparatorColor = value;
				weekSeparatorPen.Color = weekSeparatorColor;
				weekLabelPen.Color = weekSeparatorColor;
			}
		}

		public System.Drawing.Color MonthSeparatorColor
		{
			get { return monthSeparatorColor; }
			set 
			{ 
				monthSeparatorColor = value;
				monthSeparatorPen.Color = monthSeparatorColor;
				monthLabelPen.Color = monthSeparatorColor;
			}
		}

		public System.Drawing.Color YearSeparatorColor
		{
			get { return yearSeparatorColor; }
			set 
			{ 
				yearSeparatorColor = value;
				yearSeparatorPen.Color = yearSeparatorColor;
				yearLabelPen.Color = yearSeparatorColor;
			}
		}
		
		/// <summary>
		/// Show/hide day separetors on the chart
		/// </summary>
		public bool DaySeparatorsVisible
		{
			get { return daySeparatorsVisible; }
			set
			{
				// This is the master switch for day separators. Turning it off also clears
				// showDaySeparators, so day lines stay hidden even if the per-line checkbox was
				// on. Properties then files the day entry under "property.hidden", and callBack
				// ignores that entry while this is false.
				daySeparatorsVisible = value;
				// Make highlight date line invisible
				if (value == false)
				{
					showDaySeparators = false;
				}
			}
		}

		/// <summary>
		/// DaySeparator pen width
		/// </summary>
		public int DaySeparatorWidth
		{
			get { return daySeparatorWidth; }
			set
			{
				daySeparatorWidth = value;
				// The pen is reassigned from what Utils.WithWidth returns, so code that kept the
				// old pen reference will not see the new width. The week, month and year setters
				// below follow the same pattern.
				daySeparatorPen = Utils.WithWidth(daySeparatorPen, daySeparatorWidth);
			}
		}
		
		/// <summary>
		/// WeekSeparator pen width
		/// </summary>
		public int WeekSeparatorWidth
		{
			get { return weekSeparatorWidth; }
			set
			{
				weekSeparatorWidth = value;
				weekSeparatorPen = Utils.WithWidth(weekSeparatorPen, weekSeparatorWidth);
			}
		}

		/// <summary>
		/// MonthSeparator pen width
		/// </summary>
		public int MonthSeparatorWidth
		{
			get { return monthSeparatorWidth; }
			set
			{
				monthSeparatorWidth = value;
				monthSeparatorPen = Utils.WithWidth(monthSeparatorPen, monthSeparatorWidth);
			}
		}

		/// <summary>
		/// YearSeparator pen width
		/// </summary>
		public int YearSeparatorWidth
		{
			get { return yearSeparatorWidth; }
			set
			{
				yearSeparatorWidth = value;
				yearSeparatorPen = Utils.WithWidth(yearSeparatorPen, yearSeparatorWidth);
			}
		}
		
		public TimeScaleSettings() : base()
		{
			// The colours are read straight from the current theme rather than through the
			// setters, because the pens do not exist yet.
			daySeparatorColor = ThemeProvider.ThemeManager().CurrentTheme.Chart_DaySeparateColor;
			weekSeparatorColor = ThemeProvider.ThemeManager().CurrentTheme.Chart_WeekSeparateColor;
			monthSeparatorColor = ThemeProvider.ThemeManager().CurrentTheme.Chart_MonthSeparateColor;
			yearSeparatorColor = ThemeProvider.ThemeManager().CurrentTheme.Chart_YearSeparateColor;
			daySeparatorsVisible = true;
			// The widths must be set before the line pens are built below, because those pens take
			// their width from these fields; all four start at 4.
			daySeparatorWidth = 4;
			weekSeparatorWidth = 4;
			monthSeparatorWidth = 4;
			yearSeparatorWidth = 4;
			dayLabelPen = new Pen(ThemeProvider.ThemeManager().CurrentTheme.Chart_DaySeparateColor);
			weekLabelPen = new Pen(ThemeProvider.ThemeManager().CurrentTheme.Chart_WeekSeparateColor);
			monthLabelPen = new Pen(ThemeProvider.ThemeManager().CurrentTheme.Chart_MonthSeparateColor);
			yearLabelPen = new Pen(ThemeProvider.ThemeManager().CurrentTheme.Chart_YearSeparateColor);
			separatorTextColor = ThemeProvider.ThemeManager().CurrentTheme.Chart_TextSeparateColor;
			// Separator labels start with the theme's 9px font in bold. ThemeChanged later
			// replaces it with the 11.25px font, so fonts differ before and after the first theme
			// change.
			separatorFont = new Font(ThemeProvider.ThemeManager().CurrentTheme.Font_9px_regular, FontStyle.Bold);
			separatorLabelsVisible = true;
			daySeparatorPen = Utils.WithWidth(new Pen(ThemeProvider.ThemeManager().CurrentTheme.Chart_DaySeparateColor), daySeparatorWidth);
			weekSeparatorPen = Utils.WithWidth(new Pen(ThemeProvider.ThemeManager().CurrentTheme.Chart_WeekSeparateColor), weekSeparatorWidth);
			monthSeparatorPen = Utils.WithWidth(new Pen(ThemeProvider.ThemeManager().CurrentTheme.Chart_MonthSeparateColor), monthSeparatorWidth);
			yearSeparatorPen = Utils.WithWidth(new Pen(ThemeProvider.ThemeManager().CurrentTheme.Chart_YearSeparateColor), yearSeparatorWidth);
		}

		// new theme
		public virtual void ThemeChanged()
		{
			AxisColor = ThemeProvider.ThemeManager().CurrentTheme.Chart_TimeScaleAxisColor;
			BackgroundColor = ThemeProvider.ThemeManager().CurrentTheme.Chart_TimeScaleBackColor;
			TextColor = ThemeProvider.ThemeManager().CurrentTheme.Chart_TimeScaleTextColor;
			GridColor = ThemeProvider.ThemeManager().CurrentTheme.Chart_GridTimeColor;

			// The separator colours go through the setters so the line and label pens are
			// recoloured as well. separatorTextColor has no setter and is assigned directly.
			DaySeparatorColor = ThemeProvider.ThemeManager().CurrentTheme.Chart_DaySeparateColor;
			WeekSeparatorColor = ThemeProvider.ThemeManager().CurrentTheme.Chart_WeekSeparateColor;
			MonthSeparatorColor = ThemeProvider.ThemeManager().CurrentTheme.Chart_MonthSeparateColor;
			YearSeparatorColor = ThemeProvider.ThemeManager().CurrentTheme.Chart_YearSeparateColor;
			separatorTextColor = ThemeProvider.ThemeManager().CurrentTheme.Chart_TextSeparateColor;

			scaleFont = new Font(ThemeProvider.ThemeManager().CurrentTheme.Font_11_25px_regular, FontStyle.Regular);
			separatorFont = new Font(ThemeProvider.ThemeManager().CurrentTheme.Font_11_25px_regular, FontStyle.Bold);
		}

		public override ArrayList Properties
		{
			get 
			{
				// Entries are appended to the base class's list, so base properties come first.
				// SortIndex only orders entries inside their own separator group.
				ArrayList lstProp = base.Properties;
				
				string sepGroup = "#-3#" + Localizer.Localize("property.SeparatorGroup.Grid");

				// The grid is offered as one LineStyle entry whose checkbox carries gridVisible.
				// callBack unpacks Color, Style, Checked and Width from it in the same order.
				var pew = new LineStyle(GridColor, GridPenStyle, GridWidth)
				{
					ShowCheckBox = true,
					Checked = gridVisible
				};

				var endGridTime = new DynProperty("GridTime", pew, 187, "property.appearance");
				endGridTime.SeparatorGroup = sepGroup;
				endGridTime.SortIndex = 1;
				lstProp.Add(endGridTime);

				// Second podgroup.
				sepGroup = "#2#" + Localizer.Localize("property.SeparatorGroup.Appearance");
				// Colours are passed as ARGB integers; callBack turns them back into colours with
				// Color.FromArgb.
				DynProperty prop = new DynProperty("property.TimeScaleTextColor", TextColor.ToArgb(), 2, "property.Time Scale");
				prop.SortIndex = 2;
				prop.SeparatorGroup = sepGroup;
				lstProp.Add(prop);
				
				prop = new DynProperty("property.TimeScaleAxisColor", AxisColor.ToArgb(), 2, "property.Time Scale");
				prop.SortIndex = 3;
				prop.SeparatorGroup = sepGroup;
				lstProp.Add(prop);

				prop = new DynProperty("property.TimeScaleBackColor", BackgroundColor.ToArgb(), 2, "property.Time Scale");
				prop.SortIndex = 4;
				prop.SeparatorGroup = sepGroup;
				lstProp.Add(prop);
				
				// Third podgroup. Highlight Date.
				sepGroup = "#3#" + Localizer.Localize("property.SeparatorGroup.HighlightDate");
				// The second argument is the stored separator width and the third is the pen's
				// current width cast to int. callBack reads Style back into DaySeparatorWidth and
				// Width into the pen, mirroring this packing; the other separator kinds below are
				// packed the same way.
				var pewr = new LineStyle(daySeparatorPen.Color, daySeparatorWidth, (int)daySeparatorPen.Width)
				{
					ShowCheckBox = true,
					Checked = showDaySeparators
				};
				// When DaySeparatorsVisible is false, the entry is still built but goes under the
				// "property.hidden" category instead of the time-scale category.
				DynProperty dynamicProperty  = new DynProperty("DaySeparatorsVisibility", pewr, 187, DaySeparatorsVisible ? "property.Time Scale" : "property.hidden");
				dynamicProperty.SeparatorGroup = sepGroup;
				dynamicProperty.SortIndex = 0;
				lstProp.Add(dynamicProperty);
				
				pewr = new LineStyle(weekSeparatorPen.Color, weekSeparatorWidth, (int)weekSeparatorPen.Width)
				{
					ShowCheckBox = true,
					Checked = showWeekSeparators
				};
				dynamicProperty  = new DynProperty("WeekSeparatorsVisibility", pewr, 187, "property.Time Scale");
				dynamicProperty.SeparatorGroup = sepGroup;
				dynamicProperty.SortIndex = 1;
				lstProp.Add(dynamicProperty);

				pewr = new LineStyle(monthSeparatorPen.Color, MonthSeparatorWidth, (int)monthSeparatorPen.Width)
				{
					ShowCheckBox = true,
					Checked = showMonthSeparators
				};
				dynamicProperty  = new DynProperty("MonthSeparatorsVisibility", pewr, 187, "property.Time Scale");
				dynamicProperty.SeparatorGroup = sepGroup;
				dynamicProperty.SortIndex = 2;
				lstProp.Add(dynamicProperty);

				pewr = new LineStyle(yearSeparatorPen.Color, yearSeparatorWidth, (int)yearSeparatorPen.Width)
				{
					ShowCheckBox = true,
					Checked = showYearSeparators
				};
				dynamicProperty  = new DynProperty("YearSeparatorsVisibility", pewr, 187, "property.Time Scale");
				dynamicProperty.SeparatorGroup = sepGroup;
				dynamicProperty.SortIndex = 3;
				lstProp.Add(dynamicProperty);

                return lstProp;
			}
		}
		
		public override void callBack(ArrayList properties)
		{
			// An exception at any step ends callBack silently: settings already assigned stay
			// changed and the rest keep their old values.
			try
			{
				
				// The grid is applied only when the entry exists and holds a LineStyle; otherwise
				// the grid settings keep their current values.
				DynProperty prop = DynProperty.FindProperty(properties, "GridTime");

				if ((prop != null) && (prop.Value is LineStyle))
				{
					GridColor = ((LineStyle)prop.Value).Color;
					GridPenStyle = ((LineStyle)prop.Value).Style;
					gridVisible = ((LineStyle)prop.Value).Checked;
					GridWidth = ((LineStyle) prop.Value).Width;
				}
				
				// DynProperty.GetValue gets the current ARGB value as its default, so a missing
				// entry leaves that colour unchanged. For example, with no
				// "property.TimeScaleAxisColor" entry, AxisColor is rebuilt from its own ARGB
				// value.
				AxisColor = Color.FromArgb((int) DynProperty.GetValue(properties, "property.TimeScaleAxisColor", AxisColor.ToArgb()));
				BackgroundColor = Color.FromArgb((int) DynProperty.GetValue(properties, "property.TimeScaleBackColor", BackgroundColor.ToArgb()));
				TextColor = Color.FromArgb((int) DynProperty.GetValue(properties, "property.TimeScaleTextColor", TextColor.ToArgb()));
				
				// Highlight Date lines visibility
				prop = DynProperty.FindProperty(properties, "DaySeparatorsVisibility");
				// Day separators are read only while the master switch is on. With
				// DaySeparatorsVisible false, any edited value for this entry is ignored.
				if (prop != null && DaySeparatorsVisible)
				{
					// An entry can hold a plain bool, which sets visibility only, or a full
					// LineStyle, which also carries colour and widths.
					if (prop.Value is bool) 
						showDaySeparators = (bool) prop.Value;
					if (prop.Value is LineStyle)
					{
                        var propWrap = (LineStyle)DynProperty.GetValue(properties, "DaySeparatorsVisibility");
						showDaySeparators = propWrap.Checked;
						daySeparatorPen.Color = propWrap.Color;
						// The pen width is set first. Then the DaySeparatorWidth setter passes the
						// pen through Utils.WithWidth with the Style value, so that call runs last
						// and its returned pen replaces this one.
						daySeparatorPen.Width = propWrap.Width;
						DaySeparatorWidth = propWrap.Style;
					}
				}
				// Unlike the day entry, week, month and year entries are applied with no
				// master-switch check.
				prop = DynProperty.FindProperty(properties, "WeekSeparatorsVisibility");
				if (prop != null)
				{
					if (prop.Value is bool)
						showWeekSeparators = (bool) prop.Value;
					if (prop.Value is LineStyle)
					{
                        var propWrap = (LineStyle)DynProperty.GetValue(properties, "WeekSeparatorsVisibility");
						showWeekSeparators = propWrap.Checked;
						weekSeparatorPen.Color = propWrap.Color;
						weekSeparatorPen.Width = propWrap.Width;
						WeekSeparatorWidth = propWrap.Style;
					}
				}
				prop = DynProperty.FindProperty(properties, "MonthSeparatorsVisibility");
				if (prop != null)
				{
					if (prop.Value is bool)
						showMonthSeparators = (bool) prop.Value;
					if (prop.Value is LineStyle)
					{
                        var propWrap = (LineStyle)DynProperty.GetValue(properties, "MonthSeparatorsVisibility");
						showMonthSeparators = propWrap.Checked;
						monthSeparatorPen.Color = propWrap.Color;
						monthSeparatorPen.Width = propWrap.Width;
						MonthSeparatorWidth = propWrap.Style;
					}
				}
				prop = DynProperty.FindProperty(properties, "YearSeparatorsVisibility");
				if (prop != null)
				{
					if (prop.Value is bool)
						showYearSeparators = (bool) prop.Value;
					if (prop.Value is LineStyle)
					{
                        var propWrap = (LineStyle)DynProperty.GetValue(properties, "YearSeparatorsVisibility");
						showYearSeparators = propWrap.Checked;
						yearSeparatorPen.Color = propWrap.Color;
						yearSeparatorPen.Width = propWrap.Width;
						YearSeparatorWidth = propWrap.Style;
					}
				}

			}
			catch
			{
			}
		}
	}
}
