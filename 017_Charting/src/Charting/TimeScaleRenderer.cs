/*
 * Draws the time scale strip below the chart windows and handles mouse input on it. Draw walks the
 * main cash series' candles from the newest at the right edge to the oldest. For each candle it
 * decides whether a time mark is allowed, using a mark step chosen from the period and the
 * on-screen candle spacing, and sorts allowed marks into five lists by change type. It then paints
 * ticks, optional grid lines, labels that do not overlap and day, week, month and year separator
 * boxes. A left-button drag inside barBounds scrolls the chart in steps through the action
 * processor, and the context menu offers period and window settings entries.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.util;
using AppCore;
using TimeUtils;
using ac;


namespace Charting
{
	/// <summary>
	/// Draw sets only the width of barBounds; the mouse handlers and the context menu test
	/// positions against the same rectangle.
	/// </summary>
	public class TimeScaleRenderer : ChartPanelBase
	{
		#region Внутренние переменные
		private TimeScaleSettings scaleSettings;
		private ChartActionProcessor actionProcessor;
		internal Rectangle barBounds;
		private DragState mouseState = DragState.None;
		int dpSelectedIndex = 20;
		Point prevMousePoint;
		/// <summary>
		/// Candidate mark steps, compared with the series period and, below 1440, with the minute
		/// of the day; Draw takes the first one that is wide enough on screen.
		/// </summary>
		int[] perDays = new int[] { 1, 5, 15, 30, 60, 240, 1440, 2880, 4320, 5760, 7200, 14400, 43200, 86400, 129600, 432000 };
		#endregion
	
		public TimeScaleRenderer(ChartActionProcessor chartActionProcessor, TimeScaleSettings settings) : 
			base(settings)
		{
			
			scaleSettings = settings;
			actionProcessor = chartActionProcessor;
		}

		public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
		{
			if (!Visible)
				return;
			// Calculate the BarBounds width required to fit in all the window width
			barBounds.Width = window.areaBarsHeaders.Width - window.rightScaleWidth;
			if (barBounds.Width <= 0)
				return;
			// Paint back
			gr.FillRectangle(scaleSettings.ScaleBackgroundBrush, new Rectangle(barBounds.X, barBounds.Y, barBounds.Width, barBounds.Height));
			// Draw a line Above a scale
			gr.DrawLine(scaleSettings.ScaleLinesPen,barBounds.X, barBounds.Y, barBounds.Right, barBounds.Y);
			// Draw a ScaleSettings

			CashSeries pc = chart as CashSeries;
			if (pc == null)
				return;

			// The clip covers the charts' placement area across the window's content width, so
			// grid and separator lines stay inside the windows.
			gr.SetClip(new Rectangle(window.windowsContainer.baseChartsPlaceArea.Location, new Size(window.ContentRectangle.Width, window.windowsContainer.baseChartsPlaceArea.Height)));
			StringFormat stringFormatCenter = new StringFormat();
			stringFormatCenter.Alignment = StringAlignment.Center;
			stringFormatCenter.LineAlignment = StringAlignment.Near;
			List<BarData> candles = pc.candleslist;
			// List 0 holds plain time marks and lists 1 to 4 hold day, week, month and year
			// changes; drawing runs from list 4 down, so higher-level labels claim space first.
			List<TimeScaleLabel>[] textMarkList = new List<TimeScaleLabel>[5] { new List<TimeScaleLabel>(), new List<TimeScaleLabel>(), new List<TimeScaleLabel>(), new List<TimeScaleLabel>(), new List<TimeScaleLabel>() };
			// One flag per pixel of the scale width; isPixelMap marks the span of each drawn label
			// so later overlapping labels are skipped.
			bool[] pixelMap = new bool[barBounds.Width]; // Maps of left(0)-and-right(1) coordinates of text labels
			// The value 50 serves both as the minimum pixel width of a mark step and as the
			// minimum pixel gap between marks in the fallback mode.
			int MinimumDistanceWidth = 6, spaceForPeriodSeparator = 14, minsPerPixelToShowTimeMarks = 50;
			int minTimePxPoses = -1;

			int perMins = pc.Source.Period;

			// Step 0 selects the fallback mode, used for non-candle data or when TimeFrameHelper
			// cannot handle the period.
			if (pc.Source.info.Settings.ChartDataType != ChartDataType.Candles || !TimeFrameHelper.IsCalculationAvailable(perMins))
			{
				minTimePxPoses = 0;
			}
			else
			{
				for (int i = 0; i < perDays.Length; i++)
				{
					// A step is chosen once its on-screen width, step divided by period times
					// candle distance, reaches 50 pixels: with period 5 and 4 pixels per candle,
					// step 60 gives 48 and step 240 gives 192, so 240 is chosen.
					if ((double)perDays[i] / (double)perMins * window.candlesDistance >= minsPerPixelToShowTimeMarks)
					{
						minTimePxPoses = perDays[i];
						break;
					}
				}

				if (minTimePxPoses == -1)
				{
					// If no step is wide enough, the largest candidate is used.
					minTimePxPoses = perDays[perDays.Length - 1];
				}

				// Marks are never spaced finer than one candle period.
				if (minTimePxPoses < perMins)
					minTimePxPoses = perMins;
			}

			int candleWidth = (int)window.candlesDistance;
			// x starts at the content's right edge and moves left by candlesDistance truncated to
			// int on each candle.
			double x = window.ContentRectangle.Right;
			int prevX = 0;

			for (int i = candles.Count - 1; i >= 0; i--)
			{
				BarData item = candles[i];
				DateTime date = candles[i].timestamp;
				// XBS is the candle's centre, half a candle distance left of x.
				int XBS = (int)Math.Floor(x - window.candlesDistance / 2);
				bool allow = false;
				if (minTimePxPoses == 0)
				{
					// In fallback mode change candles are always marked, and other candles only
					// when they lie more than 50 pixels from the last mark allowed here.
					if (item.changeType != TimeMarkType.None || Math.Abs(XBS - prevX) > minsPerPixelToShowTimeMarks)
					{
						allow = true;
						prevX = XBS;
					}
				}
				else
					if (minTimePxPoses == perMins)
					{
						// When the step equals the period every candle is marked.
						allow = true;
					}
					else
						if (minTimePxPoses < 1440)
						{
							// Intraday steps mark candles whose minute of the day is a multiple of
							// the step, so step 60 marks 10:00 but not 10:15; change candles are
							// marked anyway.
							allow = ((date.Hour * 60 + date.Minute) % minTimePxPoses == 0);
							if (!allow)
								if (item.changeType != TimeMarkType.None)
									allow = true;

						}
						else
							if (minTimePxPoses == 1440)
							{
								// A step of exactly 1440 marks only candles that carry a change
								// type.
								allow = (item.changeType != TimeMarkType.None);
							}
							else
							{
								// For wider steps, non-day change candles are always marked;
								// otherwise the month or day number must divide by the step ratio,
								// so step 129600 on a period of 43200 or more marks months 3, 6, 9
								// and 12, and step 7200 marks days 5, 10, 15 and so on.
								if (item.changeType != TimeMarkType.None && item.changeType != TimeMarkType.dayTickVolume)
									allow = true;
								else 
									if (perMins >= 43200) // month chart
									{
										allow = ((date.Month % (minTimePxPoses / 43200)) == 0);
									}
									else 
										if (perMins >= 1440)
									{
										allow = ((date.Day % (minTimePxPoses / 1440)) == 0);
									}
										else
										{
											allow = ((date.Day % (minTimePxPoses / 1440)) == 0) && (item.changeType == TimeMarkType.dayTickVolume);
										}
							}
				// With steps of 1440 or more, a candle with no change type is given the day type
				// after allow has been decided, so it is labelled as a day change.
				if(minTimePxPoses >= 1440 && item.changeType == TimeMarkType.None)
				{
					item.changeType = TimeMarkType.dayTickVolume;
				}
				if (allow)
				{
					string s = string.Empty;
					Font TextFont = scaleSettings.scaleThinTextFont;
					List<TimeScaleLabel> curList = textMarkList[0];
					// Hidden week, month or year markers are downgraded here, so the label goes to
					// the list and font of the type that is actually shown.
					TimeMarkType markType = GetVisibleChangeType(item.changeType);
					switch (markType)
					{
						case TimeMarkType.None:
							// The time format is chosen from the period values tested here:
							// seconds, milliseconds, a date or a short time.
							if (perMins < 0 || (perMins > 0 && perMins % 10093 == 0))
							{
								s = string.Format("{0:HH:mm:ss}", date);
							}
							else
								if (perMins == 0 || perMins == 2011)
								{
									s = date.ToString("HH:mm:ss:fff");
								}
								else
									if (perMins >= 1440)
									{
										s = date.ToShortDateString();
									}
									else
										s = date.ToShortTimeString();

							curList = textMarkList[0];
							break;
						case TimeMarkType.dayTickVolume:
							s = date.ToShortDateString();
							TextFont = scaleSettings.scaleBoldTextFont;
							curList = textMarkList[1];
							break;
						case TimeMarkType.week:
							s = date.ToShortDateString();
							TextFont = scaleSettings.scaleBoldTextFont;
							curList = textMarkList[2];
							break;
						case TimeMarkType.month:
							s = date.ToString("MMMM");
							TextFont = scaleSettings.scaleBoldTextFont;
							curList = textMarkList[3];
							break;
						case TimeMarkType.year:
							s = date.ToString("yyyy");
							TextFont = scaleSettings.scaleBoldTextFont;
							curList = textMarkList[4];
							break;
					}
					// A non-empty custom format string overrides every format chosen above.
					if (!string.IsNullOrEmpty(scaleSettings.TimeFormatString))
						s = date.ToString(scaleSettings.TimeFormatString);
					int TextWidth = (int)Math.Round(gr.MeasureString(s, TextFont).Width) + MinimumDistanceWidth;
					// Plain marks span TextWidth centred on XBS, while change marks run from the
					// same left edge to XBS plus the full text width plus the 14-pixel separator;
					// XBS 300 and width 40 give 280 to 320 for a plain mark and 280 to 354 for a
					// change mark.
					int BXE = markType == TimeMarkType.None ? XBS + TextWidth / 2 : XBS + TextWidth + spaceForPeriodSeparator;
					curList.Add(new TimeScaleLabel(markType, XBS - TextWidth / 2, BXE, s, XBS));
				}
				x -= candleWidth;
			}
			int maxListIndex = 100;
			int maxList = 0;
			// maxListIndex becomes the highest non-empty list, whose labels are drawn bold; with
			// fewer than two non-empty lists it goes back to 100, which matches no list.
			for (int i = textMarkList.Length - 1; i >= 0; i--)
			{
				if (textMarkList[i].Count > 0)
				{
					maxListIndex = (maxListIndex == 100) ? i : maxListIndex;
					maxList++;
				}
			}
			if (maxList < 2)
				maxListIndex = 100;
			for (int j = textMarkList.Length - 1; j >= 0; j--)
			{
				List<TimeScaleLabel> items = textMarkList[j];
				for (int i = 0; i < items.Count; i++)
				{
					// Every mark gets a tick and, if enabled, grid lines, even when its label is
					// later dropped for overlapping.
					gr.DrawLine(scaleSettings.ScaleLinesPen, items[i].xCenter, barBounds.Y, items[i].xCenter, barBounds.Y + 3);

					// draw vertical lines
					if(scaleSettings.VertLinesIsVisible)
						for (int wi = 0; wi < windowsContainer.allWindowsInContainer.Count; wi++)
						{
							gr.DrawLine(scaleSettings.ScaleGridColorPen, items[i].xCenter, windowsContainer.allWindowsInContainer[wi].ContentRectangle.Y , items[i].xCenter, windowsContainer.allWindowsInContainer[wi].ContentRectangle.Bottom);
						}
					if (isPixelMap(items[i], pixelMap))
					{
						// Change labels are moved right by half their bold width plus 9 pixels, so
						// their text starts just past the separator box centred on the mark.
						if (items[i].changeType == TimeMarkType.None)
							gr.DrawString(items[i].text, j == maxListIndex ? scaleSettings.scaleBoldTextFont : scaleSettings.scaleThinTextFont, scaleSettings.scaleFontBrush, items[i].xCenter, barBounds.Y + 4, stringFormatCenter);
						else
							gr.DrawString(items[i].text, j == maxListIndex ? scaleSettings.scaleBoldTextFont : scaleSettings.scaleThinTextFont, scaleSettings.scaleFontBrush, items[i].xCenter + gr.MeasureString(items[i].text, scaleSettings.scaleBoldTextFont).Width / 2 + 9, barBounds.Y + 4, stringFormatCenter);

						Pen linePen = null;
						Pen labelBorderPen = null;
						Color marksColor = Color.Empty;
						string sprtrText = null;
						switch (items[i].changeType)
						{
							case TimeMarkType.dayTickVolume:
									// Day separators are drawn only for the periods that pass this
									// test.
									if (perMins <= 240 || perMins % 2011 == 0)
									{
										if (scaleSettings.DayTimeChangeMarkerIsVisible)
										{
											linePen = scaleSettings.DayTimeChangeMarkerPen;
											labelBorderPen = scaleSettings.DayTimeChangeMarkerBorderPen;
											marksColor = ThemeProvider.ThemeManager().Current.Chart_DaySeparateColor;
											sprtrText = "D";
										}
									}
								break;
							case TimeMarkType.week:
								if (scaleSettings.WeekTimeChangeMarkerIsVisible)
								{
									linePen = scaleSettings.WeekTimeChangeMarkerPen;
									labelBorderPen = scaleSettings.WeekTimeChangeMarkerBorderPen;
									marksColor = ThemeProvider.ThemeManager().Current.Chart_WeekSeparateColor;
									sprtrText = "W";
								}
								break;
							case TimeMarkType.month:
								if (scaleSettings.MonthTimeChangeMarkerIsVisible)
								{
									linePen = scaleSettings.MonthTimeChangeMarkerPen;
									labelBorderPen = scaleSettings.MonthTimeChangeMarkerBorderPen;
									marksColor = ThemeProvider.ThemeManager().Current.Chart_MonthSeparateColor;
									sprtrText = "M";
								}
								break;
							case TimeMarkType.year:
								if (scaleSettings.YearTimeChangeMarkerIsVisible)
								{
									linePen = scaleSettings.YearTimeChangeMarkerPen;
									labelBorderPen = scaleSettings.YearTimeChangeMarkerBorderPen;
									marksColor = ThemeProvider.ThemeManager().Current.Chart_YearSeparateColor;
									sprtrText = "Y";
								}
								break;
						}
						if (linePen != null)
						{
							for (int wi = 0; wi < windowsContainer.allWindowsInContainer.Count; wi++)
							{
								gr.DrawLine(linePen, items[i].xCenter, windowsContainer.allWindowsInContainer[wi].ContentRectangle.Y, items[i].xCenter, windowsContainer.allWindowsInContainer[wi].ContentRectangle.Bottom);
							}
							// The separator box is 14 pixels wide, centred on the mark, and fills
							// the scale's height minus one pixel at the top and bottom.
							Rectangle rect = new Rectangle(items[i].xCenter - spaceForPeriodSeparator / 2, barBounds.Y + 1, spaceForPeriodSeparator, barBounds.Height - 2); //Space between dates, here draw period background
							ThemeProvider.DrawCellWithBackColour(gr, rect, 4, "", marksColor, marksColor, scaleSettings.PeriodMarkerTextColor, labelBorderPen, false, (StringFormat)null, (Font)null, false, false);
							gr.DrawString(sprtrText, scaleSettings.scaleThinTextFont, new SolidBrush(scaleSettings.PeriodMarkerTextColor), rect, Utils.CenterStringFormat);
						}
					}
				}
			}
			gr.ResetClip();
		}

		/// <summary>
		/// Hidden week or month markers fall back to a day change; a hidden year falls back to
		/// month, which is checked again and may become a day change.
		/// </summary>
		private TimeMarkType GetVisibleChangeType(TimeMarkType changeType)
		{
			TimeMarkType result = changeType;
			switch (changeType)
			{
				case TimeMarkType.week:
					if (!scaleSettings.WeekTimeChangeMarkerIsVisible)
						result = TimeMarkType.dayTickVolume;
					break;
				case TimeMarkType.month:
					if (!scaleSettings.MonthTimeChangeMarkerIsVisible)
						result = TimeMarkType.dayTickVolume;
					break;
				case TimeMarkType.year:
					if (!scaleSettings.YearTimeChangeMarkerIsVisible)
					{
						result = TimeMarkType.month;
						result = GetVisibleChangeType(result);
					}
					break;
			}
			return result;
		}
		/// <summary>
		/// Gets the height required for the scale labels
		/// </summary>
		/// <returns>Height</returns>
		public int GetLabelHeight()
		{
			// Returns the taller of the thin and bold fonts plus 4 pixels; if reading the fonts
			// throws, the current barBounds height is returned.
			try
			{
				int textFontHeight = scaleSettings.scaleThinTextFont.Height;
				int textBoldFontHeight = scaleSettings.scaleBoldTextFont.Height;
				if (textFontHeight < textBoldFontHeight)
					textFontHeight = textBoldFontHeight;
				return textFontHeight + 4;
			}
			catch (Exception)
			{
				return barBounds.Height;
			}
		}

		/// <summary>
		/// Clamps the label span to the map, rejects it if either end or any pixel between them is
		/// taken, and otherwise marks xb up to xe minus one as taken; a label starting right of the
		/// map is rejected, and one starting left of it is clamped to pixel 0.
		/// </summary>
		private static bool isPixelMap(TimeScaleLabel item, bool[] PixelMap)
		{
			if (item.xb > PixelMap.Length - 1)
				return false;
			if (item.xb < 0)
				item.xb = 0;
			if (item.xe < 0)
				item.xe = 0;
			if (item.xe > PixelMap.Length - 1)
				item.xe = PixelMap.Length - 1;

			if (PixelMap[item.xb] || PixelMap[item.xe])
				return false;
			for (int i = item.xb + 1; i < item.xe - 1; i++)
			{
				if (PixelMap[i])
					return false;
			}

			for (int i = item.xb; i < item.xe; i++)
			{
				PixelMap[i] = true;
			}
			return true;
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();
		}

		public override bool ProcessMouseDown(ChartMouseEventArgs e)
		{
			if (!Visible || e.Button != System.Windows.Forms.MouseButtons.Left)
				return false;
			// Any left press resets the drag state, and scrolling starts only when the press lands
			// inside barBounds.
			mouseState = DragState.None;
			if (barBounds.Contains(e.Location))
			{
				mouseState = DragState.Scrolling;
				prevMousePoint = e.Location;
				return true;
			}
			return false;
		}

		public override bool ProcessMouseMove(ChartMouseEventArgs e)
		{
			if (!Visible)
				return false;
			if (mouseState == DragState.Scrolling)
			{
				int mouseStartX = prevMousePoint.X;
				int deltaX = (e.Location.X - mouseStartX);
				// Each move of more than 15 pixels from the reference point sends one scroll step
				// in the drag direction and moves the reference point, so a single 40-pixel jump
				// still sends only one step.
				if (Math.Abs(deltaX) > 15)
				{
					if (deltaX > 0) 
						actionProcessor.ProcessAdvancedChartAction(MenuItemFactory.Create(MenuItemKind.scrollPrice, DragDirection.Right, true), false);
					else
						actionProcessor.ProcessAdvancedChartAction(MenuItemFactory.Create(MenuItemKind.scrollPrice, DragDirection.Left, true), false);
					prevMousePoint = e.Location;
				}
				e.Handled = true;
				return true;
			}
			else
				return base.ProcessMouseMove(e);
		}

		public override bool ProcessMouseUp(ChartMouseEventArgs e)
		{
			// Releasing the button always ends a drag, and the event is reported as not handled.
			mouseState = DragState.None;
			base.ProcessMouseUp(e);
			return false;
		}

		internal override Cursor GetCursor(ChartMouseEventArgs e)
		{
			// The resize cursor is shown only while dragging and while the pointer is strictly
			// inside barBounds; null otherwise.
			if (mouseState == DragState.Scrolling)
			{
				if (e.Location.X > barBounds.Left)
				{
					if (e.Location.X < barBounds.Right)
					{
						if (e.Location.Y > barBounds.Top)
						{
							if (e.Location.Y < barBounds.Bottom)
							{
								return Cursors.SizeWE;
							}
						}
					}
				}
			}

			return null;
		}

		public override ContextMenuStrip GetContextMenu(MouseEventArgs e, ChartControl chart)
		{
			// Outside the strip, while hidden, or when the scale menu is disabled, the base
			// context menu is used instead.
			if (!Visible || !barBounds.Contains(e.Location) || !scaleSettings.ScaleMenuEnabled)
				return base.GetContextMenu(e, chart);

			List<ContextMenuEntry> menuItems = new List<ContextMenuEntry>();
			ContextMenuEntry periodMenuItem = new ContextMenuEntry(MenuItemFactory.Create(MenuItemKind.setPeriod, null, true));
			periodMenuItem.subItems.Add(new ContextMenuEntry(MenuItemFactory.Create(MenuItemKind.setPeriod, TimeMarkType.dayTickVolume, true)));
			periodMenuItem.subItems.Add(new ContextMenuEntry(MenuItemFactory.Create(MenuItemKind.setPeriod, TimeMarkType.week, true)));
			periodMenuItem.subItems.Add(new ContextMenuEntry(MenuItemFactory.Create(MenuItemKind.setPeriod, TimeMarkType.month, true)));
			periodMenuItem.subItems.Add(new ContextMenuEntry(MenuItemFactory.Create(MenuItemKind.setPeriod, TimeMarkType.year, true)));
			menuItems.Add(periodMenuItem);
			menuItems.Add(new ContextMenuEntry(MenuItemFactory.Create(MenuItemKind.splitterDash, null, true)));
			// The window settings entry is added only when Utils.isWPF is false.
			if (!Utils.isWPF)
			{
				menuItems.Add(new ContextMenuEntry(MenuItemFactory.Create(MenuItemKind.openWindowSettings, null, true)));
			}
			ContextMenuStrip result = new ContextMenuStrip();
			ContextMenuBuilder.SetupContextMenuStrip(result, menuItems, (AdvancedChart2)chart);
			return result;
		}
	}
}
