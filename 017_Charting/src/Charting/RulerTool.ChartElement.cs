/*
 * Draws a right-button measuring ruler on a chart window: a line from the press point to the
 * cursor, a price label at the start, and a table at the end with bar count, time span, price
 * difference, tick count and, unless its caption is hidden, a profit figure. The mouse handlers
 * share startPoint and endPoint: a right press sets both to the cursor, moves with the right
 * button held update endPoint, and leaving the window resets both to Point.Empty. Draw paints only
 * once the points are more than 5 pixels apart on either axis and both lie inside the content
 * rectangle. GetLabelLocation moves each label box away from window edges and a docked info
 * window, and the theme and property callbacks swap the brushes and pen.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using AppCore;
using ChartModel;
using Localization;

namespace Charting
{
	internal partial class RulerTool : ChartElement
	{
		public override void Draw(Graphics gr, ChartWindow2 ww, WindowsContainer windowsContainer, object advParams = null)
		{
			// A null advParams leaves drawParams null, which the check below skips; an object of
			// another type makes this cast throw.
			DrawParams drawParams = (DrawParams)advParams;
			if (startPoint != Point.Empty && !IsRulerSuspended)
			{
				if (drawParams != null)
				{
					// Control.MouseButtons is read live, so the ruler disappears on the first
					// repaint after the right button is released.
					if (drawParams.Instrument != null && drawParams.Settings.RulerEnabled && IsRightButtonPressed && (Math.Abs(startPoint.X - endPoint.X) > 5 || Math.Abs(startPoint.Y - endPoint.Y) > 5))
					{
						Font font_8dp_regular = ThemeProvider.ThemeManager().controlsSettings.Font_11_25px_regular;
						CashSeries cashSeries = drawParams.Chart.MainSeries as CashSeries;
						if (ww.ContentRectangle.Contains(startPoint) && ww.ContentRectangle.Contains(endPoint) && cashSeries != null)
						{
							// Set only when a ruler is actually painted; mouse-up and mouse-leave
							// clear it, so IsMeasuring follows what is on screen.
							measuring = true;
							gr.SmoothingMode = SmoothingMode.AntiAlias;
							gr.FillEllipse(pointBrush, startPoint.X - 3, startPoint.Y - 3, 6, 6);
							gr.FillEllipse(pointBrush, endPoint.X - 3, endPoint.Y - 3, 6, 6);
							gr.DrawLine(linePen, startPoint, endPoint);
							// These values are in the scale's own units, which in percent or
							// logarithmic mode are not prices; the switch converts them before any
							// difference is taken.
							double num = ww.Coordinates.PriceFromY(startPoint.Y);
							double num2 = ww.Coordinates.PriceFromY(endPoint.Y);
							string text = string.Empty;
							switch (cashSeries.Scale.Mode)
							{
							case PriceDisplayMode.Normal:
								text = drawParams.Instrument.formatPrice(num, true);
								break;
							case PriceDisplayMode.Percent:
								// In percent mode the start label shows the scale value with a
								// percent sign, taken before the value is converted to a price.
								text = num.ToString("N2") + "%";
								num = cashSeries.Scale.PercentConverter.ToPrice(num);
								num2 = cashSeries.Scale.PercentConverter.ToPrice(num2);
								break;
							case PriceDisplayMode.Logarithmic:
								num = cashSeries.Scale.LogConverter.ToPrice(num);
								num2 = cashSeries.Scale.LogConverter.ToPrice(num2);
								text = drawParams.Instrument.formatPrice(num, true);
								break;
							}
							// Rounding after conversion keeps the difference, ticks and profit on
							// the instrument's price grid.
							num = drawParams.Instrument.roundPrice(num);
							num2 = drawParams.Instrument.roundPrice(num2);
							InfoWindow infoWindow = ww.Chart.Tools.InfoWindow;
							// The start label sits 5 pixels right of and 6 pixels above the start
							// point before GetLabelLocation adjusts it.
							Point point = new Point(startPoint.X + 5, startPoint.Y - 6);
							SizeF sizeF = gr.MeasureString(text, font_8dp_regular);
							Rectangle rect = new Rectangle(point, sizeF.ToSize());
							rect.Location = GetLabelLocation(rect, ww, infoWindow.Bounds, infoWindow.Variant == InfoWindow.DisplayVariant.Docked, 15);
							gr.FillRectangle(fillBrush, rect);
							gr.DrawString(text, font_8dp_regular, textBrush, rect.Location);
							string text2 = Localizer.GetString("Chart.Ruler.Bars:");
							string text3 = "";
							string text4 = "Δ" + Localizer.GetString("Chart.Ruler.Time:");
							string text5 = "";
							string text6 = "Δ" + Localizer.GetString("Chart.Ruler.Price:");
							string text7 = "";
							string text8 = Localizer.GetString("Chart.Ruler.Ticks:");
							string text9 = "";
							string text10 = Localizer.GetString("Chart.Ruler.Profit:");
							string text11 = "";
							// The formatted difference is parsed back on the next line and divided
							// by PipsSize for the tick count, e.g. a difference of 0.0150 with a
							// pips size of 0.0001 gives 150.
							text7 = drawParams.Instrument.formatPrice(Math.Abs(num2 - num), true);
							double num3 = Convert.ToDouble(text7) / (double)drawParams.Instrument.PipsSize;
							Account account = drawParams.Account;
							// Without an account the cross price is one.
							decimal crossPrice = (account != null) ? account.FDataCache.CrossRates.GetCrossPrice(drawParams.Instrument.Exp2, account.BaseCurrency, PriceSource.Bid) : decimal.One;
							decimal num4 = ProfitCalculator.Calculate(new ProfitCalculationArgs(drawParams.Instrument, account, 10000, decimal.One, (decimal)num, crossPrice, (decimal)num2, null, null, Utils.PriceRounding)).Item2;
							// The profit is shown as an absolute value, so dragging up or down
							// gives the same figure.
							text11 = ((drawParams.Account != null) ? drawParams.Account.formatTruncatePrice((double)Math.Abs(num4)) : Math.Abs(num4).ToString("f2"));
							// The same time values feed both the bar lookup and the TimeSpan
							// below, where they are read as 100-nanosecond ticks.
							long dateTimeUtcFromWindowX = (long)ww.Coordinates.TimeFromX(startPoint.X);
							int num5 = (int)cashSeries.TimeToBarIndex(dateTimeUtcFromWindowX, null);
							long dateTimeUtcFromWindowX2 = (long)ww.Coordinates.TimeFromX(endPoint.X);
							int num6 = (int)cashSeries.TimeToBarIndex(dateTimeUtcFromWindowX2, null);
							TimeSpan ts = new TimeSpan(Math.Abs(dateTimeUtcFromWindowX - dateTimeUtcFromWindowX2));
							text9 = num3.ToString();
							// Absolute index difference, so the bar count does not depend on drag
							// direction.
							text3 = Math.Abs(num5 - num6).ToString();
							text5 = Utils.FormatTimeSpan(ts, TimeSpanFormat.Short);
							// Picks the caption with the most characters; the "__" suffix pads the
							// gap before the value column.
							string text12 = (text6.Length > text8.Length) ? text6 : text8;
							text12 = ((text12.Length > text4.Length) ? text12 : text4);
							text12 = ((text12.Length > text2.Length) ? text12 : text2);
							text12 += "__";
							// Picks the longest value text by character count, used only to size
							// the table's width.
							string text13 = (text7.Length > text9.Length) ? text7 : text9;
							text13 = ((text13.Length > text11.Length) ? text13 : text11);
							text13 = ((text13.Length > text5.Length) ? text13 : text5);
							text13 = ((text13.Length > text3.Length) ? text13 : text3);
							int num7 = endPoint.X + 5;
							sizeF = gr.MeasureString(text12, font_8dp_regular);
							int num8 = (int)sizeF.Width + num7;
							// The table has one row fewer when the profit caption is hidden,
							// matching the two conditional draws below.
							int rows = (!Localizer.IsHidden("Chart.Ruler.Profit:")) ? 5 : 4;
							int x = num7;
							int y = endPoint.Y;
							int height2 = y - 0;
							sizeF = gr.MeasureString(text12 + text13, font_8dp_regular);
							// Width is the padded caption plus the longest value plus 10 pixels;
							// height is one font line per row.
							Rectangle rect2 = new Rectangle(x, height2, (int)sizeF.Width + 10, rows * font_8dp_regular.Height);
							rect2.Location = GetLabelLocation(rect2, ww, infoWindow.Bounds, infoWindow.Variant == InfoWindow.DisplayVariant.Docked, 15);
							// Column positions are recomputed from the moved rectangle, with
							// values starting after the widest padded caption.
							num7 = rect2.Location.X + 5;
							sizeF = gr.MeasureString(text12, font_8dp_regular);
							num8 = (int)sizeF.Width + num7;
							gr.FillRectangle(fillBrush, rect2);
							gr.DrawString(text2, font_8dp_regular, textBrush, num7, rect2.Location.Y + 0);
							gr.DrawString(text4, font_8dp_regular, textBrush, num7, rect2.Location.Y + font_8dp_regular.Height);
							gr.DrawString(text6, font_8dp_regular, textBrush, num7, rect2.Location.Y + 2 * font_8dp_regular.Height);
							gr.DrawString(text8, font_8dp_regular, textBrush, num7, rect2.Location.Y + 3 * font_8dp_regular.Height);
							if (!Localizer.IsHidden("Chart.Ruler.Profit:"))
							{
								gr.DrawString(text10, font_8dp_regular, textBrush, num7, rect2.Location.Y + 4 * font_8dp_regular.Height);
							}
							gr.DrawString(text3, font_8dp_regular, textBrush, num8, rect2.Location.Y + 0);
							// An empty formatted time span is drawn as "---".
							gr.DrawString((!string.IsNullOrEmpty(text5)) ? text5 : "---", font_8dp_regular, textBrush, num8, rect2.Location.Y + font_8dp_regular.Height);
							gr.DrawString(text7, font_8dp_regular, textBrush, num8, rect2.Location.Y + 2 * font_8dp_regular.Height);
							gr.DrawString(text9, font_8dp_regular, textBrush, num8, rect2.Location.Y + 3 * font_8dp_regular.Height);
							if (!Localizer.IsHidden("Chart.Ruler.Profit:"))
							{
								gr.DrawString(text11, font_8dp_regular, textBrush, num8, rect2.Location.Y + 4 * font_8dp_regular.Height);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Adjusts the box in order: away from a docked info window it overlaps, above its own top
		/// if it reaches the content bottom, to the left of its own left edge if it reaches the
		/// content right, and finally just right of the info window if it reaches the content left.
		/// Example: x 500, width 80, content right 560 gives right 580, so x becomes 420, then 399
		/// when docked with ident 15.
		/// </summary>
		private Point GetLabelLocation(Rectangle rect, ChartWindow2 window, Rectangle InfowindowRect, bool considerInfowindowrect, int ident)
		{
			if (InfowindowRect.IntersectsWith(rect) && considerInfowindowrect)
			{
				rect.Location = new Point(rect.Location.X - ident + 5 - rect.Width, rect.Location.Y + ident);
			}
			if (rect.Bottom >= window.ContentRectangle.Bottom)
			{
				rect.Location = new Point(rect.Location.X, rect.Location.Y - rect.Height);
				if (considerInfowindowrect)
				{
					rect.Location = new Point(rect.Location.X, rect.Location.Y - ident * 2);
				}
				if (InfowindowRect.IntersectsWith(rect) && considerInfowindowrect)
				{
					rect.Location = new Point(rect.Location.X - InfowindowRect.Height - ident * 2, rect.Location.Y + ident);
				}
			}
			if (rect.Right >= window.ContentRectangle.Right)
			{
				rect.Location = new Point(rect.Location.X - rect.Width, rect.Location.Y);
				if (considerInfowindowrect)
				{
					rect.Location = new Point(rect.Location.X - ident - 6, rect.Location.Y);
				}
				if (InfowindowRect.IntersectsWith(rect) && considerInfowindowrect)
				{
					rect.Location = new Point(rect.Location.X - InfowindowRect.Height - ident, rect.Location.Y + ident);
				}
			}
			if (rect.Left <= window.ContentRectangle.Left)
			{
				// This last step applies whether or not the info window is docked.
				rect.X = InfowindowRect.Right + ident;
			}
			return rect.Location;
		}

		public bool IsRulerSuspended
		{
			get
			{
				return suspended;
			}
			set
			{
				suspended = value;
			}
		}

		private bool IsRightButtonPressed => Control.MouseButtons == MouseButtons.Right;

		/// <summary>
		/// Always returns false, so other handlers still receive the press.
		/// </summary>
		public override bool ProcessMouseDown(ChartMouseEventArgs e)
		{
			try
			{
				if (e.Button == MouseButtons.Right && !IsRulerSuspended)
				{
					// Both points start at the press location, so Draw stays below the 5-pixel
					// threshold until the mouse moves.
					endPoint = (startPoint = e.Location);
					return false;
				}
			}
			catch (Exception exception)
			{
				Utils.LogException(exception);
			}
			return false;
		}

		public override bool ProcessMouseMove(ChartMouseEventArgs e)
		{
			try
			{
				// Marks the move handled and leaves the return value to the base class.
				if (IsRightButtonPressed && !IsRulerSuspended)
				{
					endPoint = e.Location;
					e.Handled = true;
					return base.ProcessMouseMove(e);
				}
			}
			catch (Exception exception)
			{
				Utils.LogException(exception);
			}
			return false;
		}

		public override bool ProcessMouseUp(ChartMouseEventArgs e)
		{
			try
			{
				// Same 5-pixel threshold as Draw: a right click without a drag falls through to
				// the base handler, while a real measurement consumes the release.
				if (Math.Abs(startPoint.X - endPoint.X) > 5 || Math.Abs(startPoint.Y - endPoint.Y) > 5)
				{
					if (e.Button == MouseButtons.Right && !IsRulerSuspended)
					{
						e.Handled = true;
						return true;
					}
				}
				return base.ProcessMouseUp(e);
			}
			catch (Exception exception)
			{
				Utils.LogException(exception);
			}
			finally
			{
				// Runs on every exit path, including exceptions, so measuring never outlives the
				// button release.
				measuring = false;
			}
			return false;
		}

		public override void ProcessMouseLeave(EventArgs e)
		{
			// Point.Empty makes Draw skip painting until the next right press.
			endPoint = (startPoint = Point.Empty);
			measuring = false;
		}

		public bool IsMeasuring => measuring;

		/// <summary>
		/// Color1 of the pair becomes the text brush and Color2 the fill; the point brush and line
		/// pen follow the fill only when its color changes, which needs the comparison before
		/// fillBrush is replaced.
		/// </summary>
		public override void callBack(ArrayList v)
		{
			base.callBack(v);
			DynProperty propertyByName = DynProperty.FindProperty(v, "property.infoWindow_fore_back_color");
			if (propertyByName != null && propertyByName.Value is PairColor)
			{
				PairColor pairColor = (PairColor)propertyByName.Value;
				textBrush = new SolidBrush(pairColor.Color1);
				SolidBrush solidBrush = new SolidBrush(pairColor.Color2);
				if (solidBrush.Color != fillBrush.Color)
				{
					pointBrush = solidBrush;
					linePen = new Pen(solidBrush);
				}
				fillBrush = solidBrush;
			}
		}

		/// <summary>
		/// The text brush takes the info window back color and the fill the fore color, while point
		/// and line use the tools' default brush and pen.
		/// </summary>
		public override void ThemeChanged()
		{
			textBrush = new SolidBrush(ThemeProvider.ThemeManager().controlsSettings.Chart_InfoWindowBackColor);
			fillBrush = (pointBrush = new SolidBrush(ThemeProvider.ThemeManager().controlsSettings.Chart_InfoWindowForeColor));
			pointBrush = ThemeProvider.ThemeManager().controlsSettings.Chart_ToolsDefaultColorBrush;
			linePen = ThemeProvider.ThemeManager().controlsSettings.Chart_ToolsDefaultColorPen;
		}
	}
}
