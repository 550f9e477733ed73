/*
 * Draws a box of bar or quote readouts over a chart and lets the user drag it between docked
 * positions. Each draw first refreshes the item values from the main series at the bar under the
 * mouse, or at the last bar, and picks the item group that fits the data kind. It then measures
 * the visible items to size and place the bounds, and paints labels and values either stacked or
 * side by side, depending on Docked. The mouse handlers share mouseLocation, mouseOver,
 * mouseOutside and dragState with Draw, and dragging changes Docked. Settings go out through
 * Properties and come back through callBack, which finishes by clearing the values so widths are
 * measured again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.util;
using ac;

namespace Charting
{
	public partial class InfoWindow : ChartElement, Localization.IChartItem, IEditable, IPropertiesHolder
	{
		/// <summary>
		/// Assigning the same font does nothing. Otherwise the bold copy is rebuilt, every item
		/// receives the font, and rowHeight becomes the font height plus 2, so a 15-pixel font
		/// gives 17-pixel rows.
		/// </summary>
		public virtual Font Font
		{
			set
			{
				if (font == value)
				{
					return;
				}
				font = value;
				boldFont?.Dispose();
				boldFont = new Font(value, FontStyle.Bold);
				foreach (InfoWindowItemType key in items.Keys)
				{
					items[key].Font = font;
				}

				rowHeight = font.Height + 2;
			}
			get
			{
				return font;
			}
		}

		/// <summary>
		/// Width used when rows are stacked: the widest value plus the widest label, minus 4.
		/// </summary>
		protected virtual int GetUndockedWidth
		{
			get
			{
				return maxValueWidth + maxLabelWidth - 4;
			}
		}

		/// <summary>
		/// A plain store with no layout side effect; bounds follow at the next UpdateClientRect.
		/// </summary>
		public virtual DockState Docked
		{
			set
			{
				docked = value;
			}
			get
			{
				return docked;
			}
		}

		/// <summary>
		/// Each colour setter disposes and replaces its brush, so Draw paints with the current
		/// colour.
		/// </summary>
		public Color InfoBackColor
		{
			set
			{
				infoBackColor = value;
				backBrush?.Dispose();
				backBrush = new SolidBrush(value);
			}

			get
			{
				return infoBackColor;
			}
		}

		public Color InfoForeColor
		{
			set
			{
				infoForeColor = value;
				foreBrush?.Dispose();
				foreBrush = new SolidBrush(value);
			}

			get
			{
				return infoForeColor;
			}
		}

		/// <summary>
		/// Changing the instrument, like the account below, resets every value to --- and shrinks
		/// value widths to the minimum, so values read for the previous source are not shown.
		/// </summary>
		public ChartModel.AggregationOptions Instrument
		{
			set
			{
				instrument = value;
				ClearItems();
			}
			get
			{
				return instrument;
			}
		}

		public com.TalnoNor.Trading.cache.Account Account
		{
			set
			{
				account = value;
				ClearItems();
			}
			get
			{
				return account;
			}
		}

		/// <summary>
		/// Rebuilds the labels through Localize, which abbreviates them while short mode is on.
		/// </summary>
		public bool ShortMode
		{
			set
			{
				shortMode = value;
				Localize();
			}
			get
			{
				return shortMode;
			}
		}

		/// <summary>
		/// Items are created while the group is None, then the group is set to Bars. The font is
		/// assigned after the items exist because the Font setter pushes it into each item and sets
		/// rowHeight. Items whose localization key is hidden become unavailable, so they are
		/// neither drawn nor offered as properties.
		/// </summary>
		public InfoWindow(ChartWindow2 window)
		{
			displayVariant = DisplayVariant.Fixed;
			itemGroup = ItemGroup.None;
			items = InitItems();
			itemGroup = ItemGroup.Bars;

			chartWindow = window;
			Font = AppCore.ThemeProvider.ThemeManager().CurrentTheme.Font_11_25px_regular;
			stringFormat = new StringFormat(StringFormatFlags.NoWrap);
			stringFormat.Trimming = StringTrimming.EllipsisCharacter;
			foreach (KeyValuePair<InfoWindowItemType, InfoWindowItem> item in items)
			{
				item.Value.IsAvailable = !Localization.Localizer.IsHidden("chart.infoWindow.Items." + item.Key.ToString());
			}

			// Placement, labels and brushes come last; ThemeChanged creates the back and fore
			// brushes that Draw needs.
			DockToWindow(window);
			Localize();
			ThemeChanged();
		}

		/// <summary>
		/// groupItems fixes which item types each group shows and in what order; None shows
		/// nothing. Icons and cursors are static, shared by all instances, and reloaded on every
		/// theme change.
		/// </summary>
		static InfoWindow()
		{
			groupItems = new Dictionary<ItemGroup, List<InfoWindowItemType>> { { ItemGroup.Bars, new List<InfoWindowItemType> { InfoWindowItemType.Bars, InfoWindowItemType.Date, InfoWindowItemType.Time, InfoWindowItemType.Open, InfoWindowItemType.High, InfoWindowItemType.Low, InfoWindowItemType.Close, InfoWindowItemType.HighLow, InfoWindowItemType.Change, InfoWindowItemType.Ticks, InfoWindowItemType.Volume } }, { ItemGroup.Quotes, new List<InfoWindowItemType> { InfoWindowItemType.Ask, InfoWindowItemType.Bid, InfoWindowItemType.Bars, InfoWindowItemType.Date, InfoWindowItemType.Time } }, { ItemGroup.Options, new List<InfoWindowItemType> { InfoWindowItemType.IntrinsicPnL, InfoWindowItemType.PnL, InfoWindowItemType.Delta, InfoWindowItemType.Gamma, InfoWindowItemType.Vega, InfoWindowItemType.Theta, InfoWindowItemType.Rho, InfoWindowItemType.WhatIf } }, { ItemGroup.Drawdown, new List<InfoWindowItemType> { InfoWindowItemType.Date, InfoWindowItemType.Drawdown } }, { ItemGroup.Balance, new List<InfoWindowItemType> { InfoWindowItemType.Date, InfoWindowItemType.PortfolioBalance } }, { ItemGroup.None, new List<InfoWindowItemType>() } };
			LoadResources();
			AppCore.ThemeProvider.ThemeManager().AddThemeChangedHandler(new AppCore.ThemeChangedHandler(LoadResources), true);
		}

		/// <summary>
		/// Returns the largest bottom edge among the visible top-docked info windows of the chart,
		/// or 0 when there are none.
		/// </summary>
		public static int GetDockedBottom(ChartWindow2 ww)
		{
			List<InfoWindow> infoWindows = ww.AllRenderers.OfType<InfoWindow>().ToList();
			int bottom = 0;
			foreach (var item in infoWindows)
			{
				if (item.Visible && item.Docked == DockState.Top && item.bounds.Bottom > bottom)
				{
					bottom = item.bounds.Bottom;
				}
			}

			return bottom;
		}

		/// <summary>
		/// Forces top docking and places the box one pixel right of the left offset, below the
		/// header correction.
		/// </summary>
		public void DockToWindow(ChartWindow2 window)
		{
			Docked = DockState.Top;
			bounds.Location = new Point(window.LeftOffset + 1, window.TopOffset + GetTopCorrection());
		}

		/// <summary>
		/// Returns 1 when the chart has no header or the header is hidden; otherwise the header
		/// height plus 1, so a 20-pixel header gives 21.
		/// </summary>
		internal virtual int GetTopCorrection()
		{
			ChartHeader header = chartWindow.FirstDataRenderer<ChartHeader>();
			if (header == null || header.IsHidden)
			{
				return 1;
			}

			return header.Bounds.Height + 1;
		}

		internal virtual int GetBottomCorrection()
		{
			return 1;
		}

		/// <summary>
		/// Draws nothing for a missing window, a hidden variant or an invisible element. Any
		/// exception during the update or the painting ends this draw silently.
		/// </summary>
		public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
		{
			if (window == null || displayVariant == DisplayVariant.Hidden || !Visible)
			{
				return;
			}

			try
			{
				UpdateData(advParams);
				List<InfoWindowItem> list = UpdateClientRect(gr, window);
				int curX;
				int curY;
				// In Fixed mode text starts 8 pixels inside the left edge. Floating and
				// right-docked boxes also get 7 pixels of top padding, and right docking measures
				// from the content's right edge.
				if (displayVariant == DisplayVariant.Fixed)
				{
					curX = bounds.X + 10 - 2;
					curY = bounds.Y;
					if (Docked == DockState.Floating || Docked == DockState.Right)
					{
						curY += 10 - 3;
					}

					if (Docked == DockState.Right)
					{
						curX = window.ContentRectangle.Right - bounds.Width + 10 - 3;
					}
				}
				else
				{
					// In follow-cursor mode the box is hidden while the mouse is outside.
					// Otherwise it sits 15 pixels below and right of the cursor. It flips to the
					// left when it would pass the right edge, and in that case also above the
					// cursor when it would pass the bottom. It is then clamped into the content
					// area.
					if (mouseOutside)
					{
						return;
					}

					bounds.Location = new Point(mouseLocation.X + 15, mouseLocation.Y + 15);
					Docked = DockState.Floating;
					if (mouseLocation.X + 15 + bounds.Width >= window.ContentRectangle.Right)
					{
						bounds.X = mouseLocation.X - 15 - bounds.Width;
						if (mouseLocation.Y + 15 + bounds.Height + window.TopOffset > window.ContentRectangle.Bottom)
						{
							bounds.Y = mouseLocation.Y - 15 - bounds.Height;
						}
					}

					if (bounds.Bottom > window.ContentRectangle.Height + window.TopOffset)
					{
						bounds.Y = window.ContentRectangle.Height + window.TopOffset - bounds.Height;
					}

					if (bounds.Right > window.ContentRectangle.Right)
					{
						bounds.X = window.ContentRectangle.Right - bounds.Width;
					}

					curX = bounds.X + 10 - 2;
					curY = bounds.Y + 10 - 3;
				}

				// bounds come from UpdateClientRect plus the placement above; rect carries the row
				// height, and DrawItem moves curX and curY forward for each item.
				gr.FillRectangle(backBrush, bounds);
				Rectangle rect = new Rectangle(curX, curY, 0, rowHeight);
				foreach (InfoWindowItem item in list)
				{
					DrawItem(gr, item, ref curX, ref curY, rect);
				}

				gr.ResetClip();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Stacked rows (floating or right) give the label the whole content width; side by side,
		/// each label gets its own width. A label starting past the content's right edge is
		/// skipped, and one crossing that edge is cut to fit.
		/// </summary>
		protected virtual void DrawItem(Graphics gr, InfoWindowItem item, ref int curX, ref int curY, Rectangle rect)
		{
			int startX = curX;
			rect.Y = curY;
			rect.X = curX;
			rect.Width = ((Docked == DockState.Floating || Docked == DockState.Right) ? contentWidth : item.LabelWidth);
			if (rect.Left >= chartWindow.ContentRectangle.Right)
			{
				return;
			}

			if (rect.Right > chartWindow.ContentRectangle.Right)
			{
				rect.Width = chartWindow.ContentRectangle.Right - rect.Left;
			}

			gr.DrawString(item.Label, item.Font, item.LabelBrush ?? foreBrush, rect, stringFormat);
			// Side by side, the value starts right after this label. Stacked, it starts after the
			// widest label, so all values line up in one column.
			curX += ((Docked != DockState.Floating && Docked != DockState.Right) ? item.LabelWidth : maxLabelWidth);
			rect.X = curX;
			rect.Width = item.ValueWidth;
			if (rect.Left - 2 >= chartWindow.ContentRectangle.Right)
			{
				return;
			}

			if (rect.Right > chartWindow.ContentRectangle.Right)
			{
				rect.Width = chartWindow.ContentRectangle.Right - rect.Left;
			}

			// startX lets the value step return to the row's left edge when rows stack.
			DrawItemValue(gr, item, ref curX, ref curY, startX, rect);
		}

		/// <summary>
		/// Empty values are drawn as ---. Docked top or bottom, the position only moves right.
		/// Otherwise it drops one row and returns to xCached, so with rowHeight 17 the next item
		/// starts 17 pixels lower at the same left.
		/// </summary>
		protected virtual void DrawItemValue(Graphics gr, InfoWindowItem item, ref int curX, ref int curY, int xCached, Rectangle rect)
		{
			gr.DrawString(string.IsNullOrEmpty(item.Value) ? "---" : item.Value, font, item.ValueBrush ?? foreBrush, rect, stringFormat);
			curX += item.ValueWidth;
			curY += ((Docked == DockState.Top || Docked == DockState.Bottom) ? 0 : rowHeight);
			curX = ((Docked == DockState.Top || Docked == DockState.Bottom) ? curX : xCached);
		}

		/// <summary>
		/// Needs request settings and a cash series as the main renderer's series. advParams is
		/// cast straight to DrawParams, so any other object throws, and Draw drops the frame.
		/// </summary>
		protected virtual void UpdateData(object obj)
		{
			if (chartWindow.Owner.Request.Settings == null)
			{
				return;
			}

			CashSeries series = ((DrawParams)obj).MainRenderer.Series as CashSeries;
			if (series == null)
			{
				return;
			}

			// Settlement price replaces close only when all of these hold: the source period is a
			// nonzero multiple of 1440, the instrument type is SP or FT, and the permission is
			// granted. The Close label is rewritten only when this flag changes.
			bool useSettlement = series.Source.GetPeriod() != 0 && series.Source.GetPeriod() % 1440 == 0 && (instrument.InstrType == InstrumentTypeEnum.SP || instrument.InstrType == InstrumentTypeEnum.FT) && AppCore.ServiceLocator.Instance().Connection.DCache.GetPermissions()
					.IsAllowed("FUNCTION_USE_SETTLEMENT_PRICE_INSTEAD_CLOSE", (com.TalnoNor.Trading.cache.Account)null);
			if (useSettlementPrice != useSettlement)
			{
				useSettlementPrice = useSettlement;
				UpdateCloseLabel();
			}

			HistoryMode historyMode = chartWindow.Owner.Request.Mode;
			int defaultChartHistoryType = chartWindow.Owner.Request.Settings.DefaultChartHistoryType;
			int period = chartWindow.Owner.Request.Aggregation.GetPeriod();
			// The Quotes group is chosen only for a non-positive source period outside bars mode
			// with the default data type; every other case shows Bars. Bars mode needs a period
			// below -1 with tick-style history, or daily history.
			bool tickMode = historyMode == HistoryMode.Ticks || historyMode == HistoryMode.Trades;
			bool tickHistory = historyMode == HistoryMode.AllQuotes && (defaultChartHistoryType == 1 || defaultChartHistoryType == 1000 || defaultChartHistoryType == 1001);
			bool dailyMode = historyMode == HistoryMode.Daily || (historyMode == HistoryMode.AllQuotes && defaultChartHistoryType == 4);
			bool barsMode = (period < -1 && (tickMode || tickHistory)) || dailyMode;
			itemGroup = ((series.Source.GetPeriod() <= 0 && !barsMode && series.Source.DataType == default(ChartDataType)) ? ItemGroup.Quotes : ItemGroup.Bars);
			// Shows the last bar by default; while the mouse is over the chart, it uses the bar at
			// the time under the pointer's X.
			int barIndex = series.Count - 1;
			if (!mouseOutside)
			{
				barIndex = (int)series.TimeToBarIndex(chartWindow.TimeScale.XToTime(mouseLocation.X), null);
			}

			UpdateItemValues(barIndex, series);
		}

		protected virtual void UpdateCloseLabel()
		{
			if (useSettlementPrice)
			{
				items[InfoWindowItemType.Close].Label = Localization.Localizer.GetString("chart.infoWindow.Items.Settlement");
			}
			else
			{
				items[InfoWindowItemType.Close].Label = Localization.Localizer.GetString("chart.infoWindow.Items." + InfoWindowItemType.Close);
			}
		}

		/// <summary>
		/// When the index is outside the series, every visible item of the current group shows ---.
		/// With no series or no instrument, all items are cleared. Hidden items keep whatever value
		/// they had.
		/// </summary>
		private void UpdateItemValues(int barIndex, CashSeries cashItemSeries)
		{
			double? qty = null;
			long? ticks = null;
			bool outOfRange = barIndex < 0 || !(barIndex < cashItemSeries.Count);
			if (outOfRange)
			{
				barIndex = 0;
			}

			if (cashItemSeries != null && instrument != null)
			{
				PriceDisplayMode digits = cashItemSeries.Settings.DisplayMode;
				foreach (InfoWindowItemType item in groupItems[itemGroup])
				{
					if (!items[item].IsVisible)
					{
						continue;
					}

					if (outOfRange)
					{
						items[item].Value = "---";
						continue;
					}

					string empty = string.Empty;
					double price = double.NaN;
					double open;
					switch (item)
					{
						default:
							continue;
						case InfoWindowItemType.None:
							continue;
						case InfoWindowItemType.Bars:
							{
								// Counts back from the newest bar, so index 97 in a 100-bar series
								// shows 2.
								int barsBack = cashItemSeries.Count - 1 - barIndex;
								items[item].Value = barsBack.ToString();
								continue;
							}

						case InfoWindowItemType.Date:
							items[item].Value = AppCore.ServiceLocator.Instance().GetTimeZoneConverter()
									.ToLocalTime(new DateTime(cashItemSeries.GetTimeExact(barIndex, 0)), AppCore.ServiceLocator.Instance().Connection.DCache)
									.ToShortDateString();
							continue;
						case InfoWindowItemType.Time:
							{
								// Time is left blank for a nonzero period divisible by 525960 or
								// by 1440. Otherwise the bar time is converted to local time and
								// shown in long time format.
								int? period = cashItemSeries.Source?.GetPeriod();
								if (period.HasValue && period.Value != 0 && (period.Value % 525960 == 0 || period.Value % 1440 == 0))
								{
									items[item].Value = string.Empty;
									continue;
								}

								items[item].Value = AppCore.ServiceLocator.Instance().GetTimeZoneConverter()
										.ToLocalTime(new DateTime(cashItemSeries.GetTimeExact(barIndex, 0)), AppCore.ServiceLocator.Instance().Connection.DCache)
										.ToLongTimeString();
								continue;
							}

						case InfoWindowItemType.Open:
						case InfoWindowItemType.Close:
						case InfoWindowItemType.High:
						case InfoWindowItemType.Low:
						case InfoWindowItemType.HighLow:
							// Series columns are read as 1 for Open, 2 for Close, 3 for High and 4
							// for Low. HighLow subtracts in decimal, so the difference carries no
							// binary rounding noise, and becomes NaN when either side is missing.
							switch (item)
							{
								case InfoWindowItemType.Open:
									price = cashItemSeries.GetValue(barIndex, 1);
									break;
								case InfoWindowItemType.Close:
									price = cashItemSeries.GetValue(barIndex, 2);
									break;
								case InfoWindowItemType.High:
									price = cashItemSeries.GetValue(barIndex, 3);
									break;
								case InfoWindowItemType.Low:
									price = cashItemSeries.GetValue(barIndex, 4);
									break;
								case InfoWindowItemType.HighLow:
									double high = cashItemSeries.GetValue(barIndex, 3);
									double low = cashItemSeries.GetValue(barIndex, 4);
									price = ((!double.IsNaN(high) && !double.IsNaN(low)) ? (double)((decimal)high - (decimal)low) : double.NaN);
									break;
							}

							// Int formats the raw price. ATRyInPoints gives two decimals and a
							// percent sign. Double converts and rounds the price before
							// formatting. Any other mode leaves the value empty.
							switch (digits)
							{
								case PriceDisplayMode.Int:
									empty = instrument.formatPrice(price, true);
									break;
								case PriceDisplayMode.ATRyInPoints:
									empty = price.ToString("N2") + "%";
									break;
								case PriceDisplayMode.Double:
									empty = instrument.formatPrice(instrument.roundPrice(cashItemSeries.Settings.Converter.Convert(price)), true);
									break;
							}

							items[item].Value = empty;
							continue;
						case InfoWindowItemType.Change:
							open = cashItemSeries.GetValue(barIndex, 1);
							double close = cashItemSeries.GetValue(barIndex, 2);
							if (digits == PriceDisplayMode.Double)
							{
								open = cashItemSeries.Settings.Converter.Convert(open);
								close = cashItemSeries.Settings.Converter.Convert(close);
							}

							// Percent change of close over open, rounded to two places, so open 50
							// and close 51 give 2.00. The converter applies only in Double mode,
							// and a NaN open shows ---.
							double change = Math.Round((close - open) / Math.Abs(open) * 100.0, 2);
							items[item].Value = (double.IsNaN(open) ? "---" : change.ToString("f2"));
							continue;
						case InfoWindowItemType.Ticks:
						case InfoWindowItemType.Volume:
							// Composite instruments show --- for both Ticks and Volume. Others ask
							// the source for volume and tick count at the exact bar time, and
							// volume formatting treats the instrument as a CachedInstrument.
							if (instrument is ChartModel.CompositeInstrument)
							{
								items[item].Value = "---";
								continue;
							}

							cashItemSeries.Source.GetVolumeAndTicks(cashItemSeries.GetBarTime(barIndex, SearchMode.Exact), ref qty, ref ticks);
							if (item == InfoWindowItemType.Volume)
							{
								items[item].Value = (qty.HasValue ? ((ChartModel.CachedInstrument)instrument).DataCache.FormatVolume(instrument, qty.Value, useSpecFormat: false, Utils.VolumeFormat) : "---");
								continue;
							}

							if (item != InfoWindowItemType.Ticks)
							{
								continue;
							}

							// A zero or missing tick count is shown as ---.
							items[item].Value = ((ticks.HasValue && ticks.Value > 0) ? ticks.ToString() : "---");
							continue;
						case InfoWindowItemType.Ask:
							{
								// Ask reads column 2 and formats it without the converter; Bid,
								// below, does the same with column 1.
								double value = cashItemSeries.GetValue(barIndex, 2);
								string askText = (double.IsNaN(value) ? "---" : instrument.formatPrice(value, true));
								items[item].Value = askText;
								continue;
							}

						// Bid is the only case that breaks instead of continuing, so it reaches
						// the shared bid formatting after the switch.
						case InfoWindowItemType.Bid:
							break;
					}

					double bidValue = cashItemSeries.GetValue(barIndex, 1);
					string bidText = (double.IsNaN(bidValue) ? "---" : instrument.formatPrice(bidValue, true));
					items[item].Value = bidText;
				}
			}
			else
			{
				ClearItems();
			}
		}

		/// <summary>
		/// Collects the available, visible items of the current group in group order. Each label
		/// width is refit to the measured width plus 5, with a forced reset. Items with a value
		/// also get a grow-only value width, measured with 10-pixel indents on each side. The
		/// widest label and the widest value are tracked, both starting from 10.
		/// </summary>
		protected virtual List<InfoWindowItem> UpdateClientRect(Graphics gr, ChartWindow2 window)
		{
			List<InfoWindowItem> list = new List<InfoWindowItem>();
			maxLabelWidth = (maxValueWidth = 10);
			contentWidth = 0;
			foreach (InfoWindowItem candidate in GetCandidatesToDraw())
			{
				if (!candidate.IsAvailable || !candidate.IsVisible)
				{
					continue;
				}

				list.Add(candidate);
				int labelWidth = candidate.FitLabelWidth((int)gr.MeasureString(candidate.Label, candidate.Font).Width + 5);
				int valueWidth = ((!string.IsNullOrEmpty(candidate.Value)) ? candidate.MeasureContentWidth(Docked, 10, 10) : 0);
				if (valueWidth > 0)
				{
					valueWidth = candidate.FitValueWidth(valueWidth);
				}

				maxLabelWidth = Math.Max(maxLabelWidth, labelWidth);
				maxValueWidth = Math.Max(maxValueWidth, valueWidth);
				// Side by side, contentWidth sums every label and value plus 10 and is capped at
				// the content width. For example, labels 40 and 30 with values 60 and 50 give 190.
				if (Docked == DockState.Bottom || Docked == DockState.Top)
				{
					contentWidth += labelWidth + valueWidth;
				}
			}

			Rectangle rectangle = window.ContentRectangle;
			if (Docked == DockState.Bottom || Docked == DockState.Top)
			{
				contentWidth += 10;
				if (contentWidth > rectangle.Width)
				{
					contentWidth = rectangle.Width;
				}

				// Docked top or bottom, the box is one row high. Top docking sits below the
				// header. Bottom docking sits one row above the content bottom, less the bottom
				// correction.
				bounds.Height = rowHeight;
				bounds.Width = Math.Min(rectangle.Width, contentWidth);
				if (Docked == DockState.Top)
				{
					bounds.Location = new Point(rectangle.X + 1, GetTopCorrection());
				}
				else
				{
					bounds.X = rectangle.X + 1;
					bounds.Y = rectangle.Bottom - GetBottomCorrection() - rowHeight;
				}
			}
			else
			{
				// Stacked layouts use the undocked width and the summed item heights plus 12
				// pixels of padding. Where the layout takes this path, a box taller than the
				// content, or as wide as it, falls back to top docking. Otherwise the box is
				// pushed back inside the content area and below the top and left offsets.
				contentWidth = GetUndockedWidth;
				if (Docked == DockState.Right)
				{
					bounds.Width = GetUndockedWidth;
					bounds.Height = GetBoundsHeight(list) + 10 + 2;
					bounds.X = rectangle.Right - bounds.Width - 1;
				}
				else
				{
					bounds.Height = GetBoundsHeight(list) + 10 + 2;
					bounds.Width = contentWidth;
				}

				if (bounds.Bottom > rectangle.Bottom)
				{
					if (rectangle.Height >= bounds.Height)
					{
						bounds.Y = rectangle.Bottom - bounds.Height - 1;
					}
					else
					{
						Docked = DockState.Top;
					}
				}

				if (bounds.Width >= rectangle.Width)
				{
					Docked = DockState.Top;
				}

				if (bounds.X < rectangle.X)
				{
					bounds.X = rectangle.X;
				}

				if (bounds.Right > rectangle.Right)
				{
					bounds.X -= bounds.Right - rectangle.Right;
				}

				if (bounds.Y < window.TopOffset)
				{
					bounds.Y = window.TopOffset;
				}

				if (bounds.X < window.LeftOffset)
				{
					bounds.X = window.LeftOffset;
				}
			}

			// ProcessMouseMove uses visibleItemCount to estimate the list height.
			visibleItemCount = list.Count;
			return list;
		}

		/// <summary>
		/// Returns the items of the current group in groupItems order, whatever their visibility;
		/// UpdateClientRect does the filtering.
		/// </summary>
		protected virtual List<InfoWindowItem> GetCandidatesToDraw()
		{
			List<InfoWindowItem> list = new List<InfoWindowItem>();
			foreach (InfoWindowItemType item in groupItems[itemGroup])
			{
				list.Add(items[item]);
			}

			return list;
		}

		/// <summary>
		/// A left press starts a drag only when the pointer is already over the box. The press is
		/// then consumed, and its point becomes the drag anchor.
		/// </summary>
		public override bool ProcessMouseDown(ChartMouseEventArgs e)
		{
			if (displayVariant == DisplayVariant.Hidden || e.Button != MouseButtons.Left || !Visible)
			{
				return base.ProcessMouseDown(e);
			}

			dragState = DragState.None;
			if (mouseOver && bounds.Contains(e.Location))
			{
				mouseLocation = e.Location;
				dragState = DragState.Dragging;
				return true;
			}

			return base.ProcessMouseDown(e);
		}

		/// <summary>
		/// Tests the rectangle against every other info window on the same chart, so dragging
		/// cannot overlap boxes.
		/// </summary>
		public bool IntersectsOtherInfoWindow(Rectangle rect)
		{
			IEnumerable<ChartElement> enumerable = chartWindow.Elements.Where((ChartElement r) => r is InfoWindow && r != this);
			foreach (InfoWindow item in enumerable)
			{
				if (item.bounds.IntersectsWith(rect))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// While dragging, the box moves by the pointer delta since the last event, unless the new
		/// spot would overlap another info window. The docking state is then decided again.
		/// </summary>
		public override bool ProcessMouseMove(ChartMouseEventArgs e)
		{
			if (displayVariant == DisplayVariant.Hidden || !Visible)
			{
				return false;
			}

			Point location = bounds.Location;
			bool result = false;
			if (dragState == DragState.Dragging)
			{
				int start = mouseLocation.X;
				Point location2 = e.Location;
				int deltaX = location2.X - start;
				start = mouseLocation.Y;
				location2 = e.Location;
				int deltaY = location2.Y - start;
				if (!IntersectsOtherInfoWindow(new Rectangle(bounds.X + deltaX, bounds.Y + deltaY, bounds.Width, bounds.Height)))
				{
					bounds.X += deltaX;
					bounds.Y += deltaY;
				}

				int undockedWidth = GetUndockedWidth;
				int listHeight = visibleItemCount * rowHeight;
				// A list at least as tall as the content flips from top to bottom when dragged
				// down, and from bottom to top when dragged up.
				if (deltaY != 0 && Docked == DockState.Top && deltaY > 0 && listHeight >= chartWindow.ContentRectangle.Height)
				{
					Docked = DockState.Bottom;
				}
				else if (deltaY != 0 && Docked == DockState.Bottom && deltaY < 0 && listHeight >= chartWindow.ContentRectangle.Height)
				{
					Docked = DockState.Top;
				}
				else
				{
					location2 = e.Location;
					// Dragging above the content docks the box top; a right-docked box only moves
					// to the top. Dragging into the last row, or past the bottom, docks it bottom.
					// A top-docked box pulled down, or a bottom-docked box dragged up, becomes
					// floating. A right-docked box dragged left also floats.
					if (location2.Y < chartWindow.ContentRectangle.Y || bounds.Y < chartWindow.ContentRectangle.Y)
					{
						if (Docked == DockState.Right)
						{
							bounds.Y = GetTopCorrection();
						}
						else
						{
							Docked = DockState.Top;
							bounds.Location = new Point(chartWindow.ContentRectangle.X, GetTopCorrection());
						}
					}
					else
					{
						location2 = e.Location;
						if (location2.Y > chartWindow.ContentRectangle.Bottom - rowHeight || bounds.Bottom > chartWindow.ContentRectangle.Bottom)
						{
							if (Docked == DockState.Right)
							{
								bounds.Y = chartWindow.ContentRectangle.Bottom - GetBottomCorrection();
							}
							else
							{
								Docked = DockState.Bottom;
								bounds.X = chartWindow.ContentRectangle.X;
								bounds.Y = chartWindow.ContentRectangle.Bottom - GetBottomCorrection() - rowHeight;
							}
						}
						else if ((Docked == DockState.Top && bounds.Y > GetTopCorrection()) || (!mouseOver && chartWindow.ContentRectangle.Contains(e.Location) && mouseOutside))
						{
							Docked = DockState.Floating;
							bounds.Location = (mouseLocation = (location2 = e.Location));
							if (IntersectsOtherInfoWindow(bounds))
							{
								bounds.Y = GetTopCorrection();
							}
						}
						else if (Docked == DockState.Bottom && deltaY < 0)
						{
							Docked = DockState.Floating;
							mouseLocation = e.Location;
							bounds.Location = new Point(mouseLocation.X, mouseLocation.Y - listHeight);
						}
						else if (Docked == DockState.Right && deltaX < 0)
						{
							Docked = DockState.Floating;
						}
						else if (Docked == DockState.Right && deltaX > 0)
						{
							bounds.X = chartWindow.ContentRectangle.Right - chartWindow.RightOffset;
						}
						else if (Docked != DockState.Floating)
						{
							bounds.X = chartWindow.ContentRectangle.X;
						}
						else
						{
							// A floating box is held one pixel inside the left edge. Near the
							// right edge it docks right when the docked spot is free.
							location2 = e.Location;
							if (location2.X < chartWindow.ContentRectangle.X + 1 || bounds.X < chartWindow.ContentRectangle.X + 1)
							{
								bounds.X = chartWindow.ContentRectangle.X + 1;
							}
							else
							{
								location2 = e.Location;
								if (location2.X > chartWindow.ContentRectangle.Right - undockedWidth - 1 && !IntersectsOtherInfoWindow(new Rectangle(chartWindow.ContentRectangle.Right - undockedWidth - 1, bounds.Y + 1, bounds.Width, bounds.Height)))
								{
									Docked = DockState.Right;
									bounds.X = chartWindow.ContentRectangle.Right - undockedWidth - 1;
								}
							}
						}
					}
				}

				result = true;
			}

			// Outside follow-cursor mode, an overlap here restores the position from before this
			// event. Otherwise the pointer becomes the new anchor, so the next delta is measured
			// from it.
			if (displayVariant != DisplayVariant.FollowCursor && IntersectsOtherInfoWindow(bounds))
			{
				bounds.Location = location;
			}
			else
			{
				mouseLocation = e.Location;
			}

			// Dragging out of the content area counts as leaving the chart. Otherwise the mouse
			// counts as inside, and hover is checked against the new bounds.
			if (!chartWindow.ContentRectangle.Contains(e.Location) && dragState == DragState.Dragging)
			{
				ProcessMouseLeave(e);
			}
			else
			{
				mouseOutside = false;
				mouseOver = bounds.Contains(e.Location);
			}

			return result || base.ProcessMouseMove(e);
		}

		/// <summary>
		/// Releasing the left button ends any drag; the base handler still receives the event.
		/// </summary>
		public override bool ProcessMouseUp(ChartMouseEventArgs e)
		{
			if (displayVariant == DisplayVariant.Hidden || e.Button != MouseButtons.Left || !Visible)
			{
				return base.ProcessMouseUp(e);
			}

			dragState = DragState.None;

			return base.ProcessMouseUp(e);
		}

		/// <summary>
		/// Double-clicks inside the box are consumed and never reach the base handler.
		/// </summary>
		public override bool ProcessMouseDoubleClick(ChartMouseEventArgs e)
		{
			if (bounds.Contains(e.Location))
			{
				return true;
			}

			return base.ProcessMouseDoubleClick(e);
		}

		/// <summary>
		/// Clears hover and marks the mouse outside. This hides follow-cursor boxes and makes
		/// UpdateData show the last bar.
		/// </summary>
		public override void ProcessMouseLeave(EventArgs e)
		{
			mouseOutside = true;
			mouseOver = false;
		}

		/// <summary>
		/// Labels come from localization keys built from the item type. With no key, an existing
		/// label is kept and an empty one falls back to the type name.
		/// </summary>
		public override void Localize()
		{
			foreach (KeyValuePair<InfoWindowItemType, InfoWindowItem> item in items)
			{
				string key = "chart.infoWindow.Items." + item.Key;
				if (Localization.Localizer.ContainsKey(key))
				{
					item.Value.Label = Localization.Localizer.GetString(key);
				}
				else
				{
					if (string.IsNullOrEmpty(item.Value.Label))
					{
						item.Value.Label = item.Key.ToString();
					}
				}
			}

			// Applied after the loop, because the loop restores the plain Close text.
			if (useSettlementPrice)
			{
				UpdateCloseLabel();
			}

			// Abbreviates every label. Change becomes %. Bars keeps its first character other than
			// # plus a colon. HighLow keeps its first non-# character and the first character
			// after the dash, so High - Low gives H-L:. Every other label keeps only its first
			// character, so Open gives O:.
			if (shortMode)
			{
				foreach (InfoWindowItem value in items.Values)
				{
					if (value.Label == Localization.Localizer.GetString("chart.infoWindow.Items.Change"))
					{
						value.Label = "%";
					}
					else if (value.Label == Localization.Localizer.GetString("chart.infoWindow.Items.Bars"))
					{
						value.Label = value.Label.First((char c) => c != '#') + ":";
					}
					else if (value.Label == Localization.Localizer.GetString("chart.infoWindow.Items.HighLow"))
					{
						value.Label = $"{value.Label.First((char c) => c != '#')}-{value.Label.Substring(value.Label.IndexOf("-") + 1).TrimStart(new char[0]).First()}:";
					}
					else
					{
						value.Label = value.Label[0] + ":";
					}
				}
			}
		}

		/// <summary>
		/// Goes through the colour setters so both brushes are rebuilt.
		/// </summary>
		public override void ThemeChanged()
		{
			InfoBackColor = AppCore.ThemeProvider.ThemeManager().CurrentTheme.Chart_InfoWindowBackColor;
			InfoForeColor = AppCore.ThemeProvider.ThemeManager().CurrentTheme.Chart_InfoWindowForeColor;
		}

		/// <summary>
		/// Static resources shared by every info window; loaded once at type initialisation and
		/// again on each theme change.
		/// </summary>
		public static void LoadResources()
		{
			closeIcon = AppCore.ThemeProvider.ThemeManager().CurrentTheme.GetBitmap("h_chart.infowindow.16x16_icon_close.png", false);
			minimizeIcon = AppCore.ThemeProvider.ThemeManager().CurrentTheme.GetBitmap("h_chart.infowindow.16x16_icon_minimize_default.png", false);
			maximizeIcon = AppCore.ThemeProvider.ThemeManager().CurrentTheme.GetBitmap("h_chart.infowindow.16x16_icon_maximize_default.png", false);
			hoverCursor = a.ResourceLoader.LoadCursor(AppCore.ThemeProvider.ThemeManager().CurrentTheme.Chart_HoverCursor, 0, 0);
			grabCursor = a.ResourceLoader.LoadCursor(AppCore.ThemeProvider.ThemeManager().CurrentTheme.Chart_GrabCursor_FourWay_Path, 0, 0);
		}

		/// <summary>
		/// The box's own menu appears only while the pointer is over a shown box. Follow-cursor
		/// mode leaves out the visibility entry, and the short mode entry is checked to match
		/// ShortMode.
		/// </summary>
		public override ContextMenuStrip GetContextMenu(MouseEventArgs e, ChartControl chart)
		{
			if (mouseOver && displayVariant != DisplayVariant.Hidden && Visible)
			{
				List<ContextMenuEntry> list = new List<ContextMenuEntry>();
				list.Add(new ContextMenuEntry(MenuItemFactory.CreateMenuItem(MenuItemKind.fetDockOn, null, enabled: true)));
				list.Add(new ContextMenuEntry(MenuItemFactory.CreateMenuItem(MenuItemKind.fetDockingMode, this, enabled: true)));
				list.Add(new ContextMenuEntry(MenuItemFactory.CreateMenuItem(MenuItemKind.fetSep, null, enabled: true)));
				if (displayVariant != DisplayVariant.FollowCursor)
				{
					list.Add(new ContextMenuEntry(MenuItemFactory.CreateMenuItem(MenuItemKind.fetIsVisible, this, enabled: true)));
				}

				list.Add(new ContextMenuEntry(MenuItemFactory.CreateMenuItem(MenuItemKind.fetShortMode, this, enabled: true))
				{
					Checked = ShortMode
				});
				list.Add(new ContextMenuEntry(MenuItemFactory.CreateMenuItem(MenuItemKind.fetSep, null, enabled: true)));
				list.Add(new ContextMenuEntry(MenuItemFactory.CreateMenuItem(MenuItemKind.fetProperties, this, enabled: true)));
				ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
				ContextMenuBuilder.BuildMenu(contextMenuStrip, list, (IContextMenuHost)chart);
				return contextMenuStrip;
			}

			return base.GetContextMenu(e, chart);
		}

		/// <summary>
		/// Disposes the brushes and the bold font this window created and drops its instrument and
		/// chart window references before the base cleanup.
		/// </summary>
		public override void Dispose()
		{
			instrument = null;
			chartWindow = null;
			backBrush?.Dispose();
			foreBrush?.Dispose();
			boldFont?.Dispose();
			base.Dispose();
		}

		/// <summary>
		/// Applies edited properties by name. Most settings change only when their property is
		/// present with the expected type, while fx and fy apply whenever present. An exception
		/// skips the remaining properties, and the values are cleared at the end in every case so
		/// widths are measured again on the next draw.
		/// </summary>
		public override void callBack(ArrayList properties)
		{
			try
			{
				DynProperty propertyByName = DynProperty.FindProperty(properties, "property.infoWindow_fore_back_color");
				if (propertyByName != null && propertyByName.Value is PairColor)
				{
					PairColor pairColor = (PairColor)propertyByName.Value;
					InfoForeColor = pairColor.Color1;
					InfoBackColor = pairColor.Color2;
				}

				propertyByName = DynProperty.FindProperty(properties, "infowindow_Docked");
				if (propertyByName != null && propertyByName.Value is int)
				{
					Docked = (DockState)(int)propertyByName.Value;
				}

				propertyByName = DynProperty.FindProperty(properties, "infowindow_fx");
				if (propertyByName != null)
				{
					bounds.X = (int)propertyByName.Value;
				}

				propertyByName = DynProperty.FindProperty(properties, "infowindow_fy");
				if (propertyByName != null)
				{
					bounds.Y = (int)propertyByName.Value;
				}

				foreach (KeyValuePair<InfoWindowItemType, InfoWindowItem> item in items)
				{
					// Visibility keys are Is, the type name and Visible, the same names
					// GetViewProperties produces.
					propertyByName = DynProperty.FindProperty(properties, "Is" + item.Key.ToString() + "Visible");
					if (propertyByName != null && propertyByName.Value is bool)
					{
						item.Value.IsVisible = (bool)propertyByName.Value;
					}
				}

				propertyByName = DynProperty.FindProperty(properties, "chart.infoWindow.displayVariants");
				if (propertyByName != null && propertyByName.Value is int)
				{
					displayVariant = (DisplayVariant)(int)propertyByName.Value;
				}

				propertyByName = DynProperty.FindProperty(properties, "chart.infoWindow.shortMode");
				if (propertyByName != null && propertyByName.Value is bool)
				{
					ShortMode = (bool)propertyByName.Value;
				}
			}
			catch
			{
			}
			finally
			{
				ClearItems();
			}
		}

		/// <summary>
		/// Position entries come first, then the visibility, item checkbox and colour groups, each
		/// under a localized separator group.
		/// </summary>
		public override ArrayList Properties
		{
			get
			{
				ArrayList arrayList = new ArrayList();
				arrayList.AddRange(GetPositionProperties());
				arrayList.AddRange(GetVisibilityProperties("property.Data Box", "#0#" + Localization.Localizer.GetString("property.VisibilitySeparatorGroup")));
				arrayList.AddRange(GetViewProperties("property.Data Box", "#1#" + Localization.Localizer.GetString("property.ViewSeparatorGroup")));
				arrayList.AddRange(GetFontColorsProperties("property.Data Box", "#2#" + Localization.Localizer.GetString("property.ColorsSeparatorGroup")));
				return arrayList;
			}
		}

		/// <summary>
		/// Hidden entries that carry the docking state and location; callBack reads
		/// infowindow_Docked, infowindow_fx and infowindow_fy back.
		/// </summary>
		protected ArrayList GetPositionProperties()
		{
			return new ArrayList
			{
				new DynProperty("oldColor", InfoForeColor.ToArgb(), 2, "property.hidden"),
				new DynProperty("infowindow_Docked", (int)Docked, 0, "property.hidden"),
				new DynProperty("infowindow_fx", bounds.X, 0, "property.hidden"),
				new DynProperty("infowindow_fy", bounds.Y, 0, "property.hidden")
			};
		}

		/// <summary>
		/// Adds one checkbox per available item except Ask and Bid, numbered from 2 in dictionary
		/// order. Close gets the settlement comment while settlement price is in use, and every
		/// checkbox is disabled when the window is hidden.
		/// </summary>
		protected virtual ArrayList GetViewProperties(string group, string separatorGroup = null)
		{
			ArrayList arrayList = new ArrayList();
			int SortIndex = 2;
			foreach (KeyValuePair<InfoWindowItemType, InfoWindowItem> item in items.Where((KeyValuePair<InfoWindowItemType, InfoWindowItem> r) => r.Value.IsAvailable && (r.Key != InfoWindowItemType.Ask && r.Key != InfoWindowItemType.Bid)))
			{
				DynProperty dynProperty = new DynProperty("Is" + item.Key.ToString() + "Visible", items[item.Key].IsVisible, 4, group);
				if (item.Key.ToString() == InfoWindowItemType.Close.ToString() && useSettlementPrice)
				{
					dynProperty.PropertyComment = Localization.Localizer.GetString("property.IsSettlementVisible");
				}

				dynProperty.SortIndex = SortIndex++;
				dynProperty.SeparatorGroup = separatorGroup;
				dynProperty.EnabilityValue = new int[2]
				{
					1,
					2
				};
				dynProperty.Enabled = displayVariant != DisplayVariant.Hidden;
				arrayList.Add(dynProperty);
			}

			return arrayList;
		}

		/// <summary>
		/// A single fore and back colour pair with sort index 1, disabled when the window is
		/// hidden; callBack splits it back into InfoForeColor and InfoBackColor.
		/// </summary>
		protected virtual ArrayList GetFontColorsProperties(string group, string separatorGroup = null)
		{
			ArrayList result = new ArrayList();
			DynProperty dynProperty = new DynProperty("property.infoWindow_fore_back_color", new PairColor(InfoForeColor, InfoBackColor), 183, group);
			dynProperty.EnabilityValue = new int[2]
			{
				1,
				2
			};
			dynProperty.SortIndex = 1;
			dynProperty.Tooltip = Localization.Localizer.GetString("property.infoWindow_fore_back_color.tooltip");
			dynProperty.SeparatorGroup = separatorGroup;
			dynProperty.Enabled = displayVariant != DisplayVariant.Hidden;
			result.Add(dynProperty);
			return result;
		}

		/// <summary>
		/// The grab cursor takes priority while dragging. The hover cursor appears only over a box
		/// in Fixed mode; otherwise the result is null.
		/// </summary>
		internal override Cursor GetCursor(ChartMouseEventArgs e)
		{
			if (dragState == DragState.Dragging)
			{
				return grabCursor;
			}

			if (mouseOver && displayVariant != DisplayVariant.Hidden && displayVariant == DisplayVariant.Fixed)
			{
				return hoverCursor;
			}

			return null;
		}

		internal override TooltipInfo GetTooltip(ChartMouseEventArgs e)
		{
			return null;
		}

		/// <summary>
		/// Creates thirteen items; Bars, Date, Time, HighLow and Change start hidden and the rest
		/// start visible.
		/// </summary>
		protected virtual Dictionary<InfoWindowItemType, InfoWindowItem> InitItems()
		{
			return new Dictionary<InfoWindowItemType, InfoWindowItem> { { InfoWindowItemType.Bars, new InfoWindowItem(visible: false) }, { InfoWindowItemType.Date, new InfoWindowItem(visible: false) }, { InfoWindowItemType.Time, new InfoWindowItem(visible: false) }, { InfoWindowItemType.Open, new InfoWindowItem(visible: true) }, { InfoWindowItemType.High, new InfoWindowItem(visible: true) }, { InfoWindowItemType.Low, new InfoWindowItem(visible: true) }, { InfoWindowItemType.Close, new InfoWindowItem(visible: true) }, { InfoWindowItemType.HighLow, new InfoWindowItem(visible: false) }, { InfoWindowItemType.Change, new InfoWindowItem(visible: false) }, { InfoWindowItemType.Ticks, new InfoWindowItem(visible: true) }, { InfoWindowItemType.Volume, new InfoWindowItem(visible: true) }, { InfoWindowItemType.Ask, new InfoWindowItem(visible: true) }, { InfoWindowItemType.Bid, new InfoWindowItem(visible: true) } };
		}

		/// <summary>
		/// Sets each value to --- and forces each value width back to the 10-pixel minimum, so the
		/// next layout measures from scratch.
		/// </summary>
		protected virtual void ClearItems()
		{
			foreach (InfoWindowItem value in items.Values)
			{
				value.Value = "---";
				value.FitValueWidth(0, forceReset: true);
			}
		}

		/// <summary>
		/// Stacked layouts add each item's own height, so a list item adds one row per value;
		/// side-by-side layouts are one row high.
		/// </summary>
		protected virtual int GetBoundsHeight(List<InfoWindowItem> listToDraw)
		{
			int height = 0;
			if ((docked == DockState.Floating || docked == DockState.Right) && listToDraw != null)
			{
				foreach (InfoWindowItem item in listToDraw)
				{
					height += item.GetItemHeight(docked, rowHeight);
				}
			}
			else
			{
				height = rowHeight;
			}

			return height;
		}

		/// <summary>
		/// Does nothing for a type that has no item.
		/// </summary>
		public void SetItemVisible(InfoWindowItemType type, bool isVisible)
		{
			if (items.ContainsKey(type) && items[type] != null)
			{
				items[type].IsVisible = isVisible;
			}
		}
	}
}
