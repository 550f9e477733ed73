/*
 * Plots a price-history line over a scalper ladder for one instrument, using quote messages.
 * newQuote appends prices to a bounded list under a lock, refreshes the change-percent text and
 * raises NeedRedraw. Render copies that list, draws it from right to left with an optional label,
 * and moves the scale one queued step per frame when the last price nears an edge. Changing
 * Security unsubscribes from the old instrument, clears the history, resets the scale and
 * subscribes to the new instrument.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using IOrderEntryView;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Charting;
using Localization;
using Calendar;

namespace App.Scalper
{
	public partial class ScalperOverlay : IQuoteListener, IDisposable, IThemeListener
	{
		/// <summary>
		/// Each style setter rebuilds the pen and brushes through acop, so the next Render uses the
		/// new value.
		/// </summary>
		public Color Color
		{
			get => color;
			set
			{
				color = value;
				acop();
			}
		}

		public int PenWidth
		{
			get => penWidth;
			set
			{
				penWidth = value;
				acop();
			}
		}

		public int LineStyle
		{
			get => lineStyle;
			set
			{
				lineStyle = value;
				acop();
			}
		}

		public int PriceSource
		{
			get => priceSource;
			set
			{
				// Setting the same source again does nothing, so the history is kept.
				if (priceSource != value)
				{
					priceSource = value;
					// The history is cleared first, then the scale is reset; the new source takes
					// its starting price from the security's last quote.
					acoo();
					acor(security);
				}
			}
		}

		public Instrument2 Security
		{
			get => security;
			set
			{
				if (security != value)
				{
					// Unsubscribing has to happen before security is replaced, while it still
					// refers to the old instrument.
					acov();
					security = value;
					acoo();
					acor(security);
					acou();
				}
			}
		}

		private void acoo()
		{
			levels.Clear();
			scrollSteps.Clear();
			lastPrice = 0.0;
			changeText = string.Empty;
			lastAggressor = AggressorSide.Unknown;
			// bid and ask stay zero until the next Quote1 arrives, which affects aggressor
			// classification of trades.
			bid = 0.0;
			ask = 0.0;
		}

		public ScalperOverlay(int number)
		{
			penWidth = 1;
			priceSource = 4;
			showLabel = true;
			levels = new List<PriceLevel>();
			maxLevels = 2000;
			scale = new ChartScale();
			pointSpacing = 2;
			scrollSteps = new Queue<double>();
			lastAggressor = AggressorSide.Unknown;
			rightMarginPercent = 10;
			// number picks one of three theme colours in ThemeChanged; the pen and brushes are
			// created only when acop first runs.
			this.number = number;
		}

		public void ThemeChanged()
		{
			// Any number other than 1 to 3 keeps the current colour but still rebuilds the drawing
			// objects.
			if (number == 1)
			{
				color = ThemeManager.Current2().ThemePalette.Scalper_OverlayIndicator_1_Color;
			}
			else if (number == 2)
			{
				color = ThemeManager.Current2().ThemePalette.Scalper_OverlayIndicator_2_Color;
			}
			else if (number == 3)
			{
				color = ThemeManager.Current2().ThemePalette.Scalper_OverlayIndicator_3_Color;
			}
			acop();
		}

		private void acop()
		{
			// The old GDI objects are disposed before they are replaced.
			linePen?.Dispose();
			labelBackBrush?.Dispose();
			labelTextBrush?.Dispose();
			linePen = new System.Drawing.Pen(Color, PenWidth);
			linePen = Utils.ApplyDashStyle(linePen, LineStyle);
			labelBackBrush = new SolidBrush(Color);
			labelTextBrush = new SolidBrush(Utils.GetContrastColor(Color, true));
		}

		public void Render(Graphics gr, Rectangle rect, int scalperScale_TickHeight)
		{
			try
			{
				// The tick height is updated even when the overlay is hidden, so the scale stays
				// in step with the ladder.
				scale.TickHeight = scalperScale_TickHeight;
				if (!visible)
				{
					return;
				}
				bounds = rect;
				gr.SetClip(rect);
				gr.SmoothingMode = SmoothingMode.AntiAlias;
				// A top price of zero means the scale is unset, as acor leaves it, so the first
				// render with a price centres on that price.
				if (scale.GetTopPrice() == 0.0 && !rect.IsEmpty && lastPrice != 0.0)
				{
					scale.CenterOn(rect, (decimal)lastPrice);
				}
				int x = rect.Right - 2;
				// For example, Right=600 and Width=500 at 10% give x = 600 - 2 - 50 = 548.
				x -= (int)((double)rightMarginPercent / 100.0 * (double)rect.Width);
				List<Point> list = new List<Point>();
				PriceLevel[] array;
				// The copy taken under the lock lets newQuote keep appending while the points are
				// drawn.
				lock (levels)
				{
					array = levels.ToArray();
				}
				if (scale.PointSize != 0.0 && !scrolling && lastPrice != 0.0 && scale.GetTopPrice() != 0.0)
				{
					double targetTop = scale.GetCenteredTopPrice(rect, lastPrice);
					// When the last price is within 3 ticks of the top edge, or of the bottom edge
					// below, the top prices between the current top and the centring top are
					// queued one price step apart.
					if ((int)(scale.GetInstrument().CaclulateTicks(scale.GetTopPrice(), (decimal)lastPrice - (decimal)scale.GetTopPrice(), false) * (decimal)Math.Sign(scale.GetTopPrice() - lastPrice)) < 3)
					{
						decimal price = (decimal)scale.GetTopPrice();
						while (price < (decimal)targetTop)
						{
							scrollSteps.Enqueue((double)price);
							price += (decimal)scale.GetPriceStep((double)price, PriceStep.Up);
						}
					}
					else if ((int)(scale.GetInstrument().CaclulateTicks(lastPrice, (decimal)scale.GetBottomPrice(rect.Height) - (decimal)lastPrice, false) * (decimal)Math.Sign(lastPrice - scale.GetBottomPrice(rect.Height))) <= 3)
					{
						decimal price2 = (decimal)scale.GetTopPrice();
						while (price2 >= (decimal)targetTop)
						{
							scrollSteps.Enqueue((double)price2);
							price2 -= (decimal)scale.GetPriceStep((double)price2, PriceStep.Down);
						}
					}
					// While scrolling is true no new scroll is planned; it resets once the queue
					// is empty.
					scrolling = true;
				}
				if (array.Length != 0 && showLabel)
				{
					int labelHeight = 12;
					int labelWidth = (int)Math.Round(gr.MeasureString(changeText, labelFont).Width, 0) + 5;
					// The label sits at the Y of the newest price, and the line starts to the left
					// of it.
					int labelY = scale.PriceToY(array[array.Length - 1].Price, rect.Y) + scale.TickHeight / 2;
					Rectangle layoutRectangle = new Rectangle(x - labelWidth, labelY - labelHeight / 2, labelWidth, labelHeight);
					gr.FillRectangle(labelBackBrush, layoutRectangle);
					gr.DrawString(changeText, labelFont, labelTextBrush, layoutRectangle, Utils.CenteringFormat);
					x -= labelWidth + 2;
				}
				// The newest point is the rightmost, and each older one is pointSpacing pixels
				// further left, so 400 pixels at 2 pixels apiece hold about 200 points.
				for (int i = array.Length - 1; i >= 0; i--)
				{
					PriceLevel level = array[i];
					int pointY = scale.PriceToY(level.Price, rect.Y) + scale.TickHeight / 2;
					list.Add(new Point(x, pointY));
					x -= pointSpacing;
					if (x < rect.Left)
					{
						break;
					}
				}
				// DrawLines needs at least two points.
				if (list.Count > 1)
				{
					gr.DrawLines(linePen, list.ToArray());
				}
				gr.SmoothingMode = SmoothingMode.None;
				gr.ResetClip();
				if (scrollSteps.Count > 0)
				{
					// Only one step is applied per frame, and NeedRedraw asks for the next one, so
					// the scroll is animated.
					double nextTop = scrollSteps.Dequeue();
					scale.SetTopPrice(nextTop);
					if (NeedRedraw != null)
					{
						NeedRedraw(this, EventArgs.Empty);
					}
				}
				else
				{
					scrolling = false;
				}
			}
			catch
			{
			}
		}

		private void acor(Instrument2 ins)
		{
			if (ins == null)
			{
				// With no instrument the scale and price are zeroed.
				scale.SetTopPrice(0.0);
				scale.PointSize = 0.0;
				lastPrice = 0.0;
				return;
			}
			scale.PointSize = ins.PointSize;
			scale.SetInstrument(ins);
			if (ins.LastQuote == null)
			{
				scale.SetTopPrice(0.0);
				lastPrice = 0.0;
			}
			else
			{
				// The top is zeroed so that the next Render centres on the new lastPrice.
				scale.SetTopPrice(0.0);
				// Source 1 uses the bid, 1000 the ask, and anything else the Level1 last price for
				// priceMode.
				if (priceSource == 1)
				{
					lastPrice = ins.LastQuote.Bid;
				}
				else if (priceSource == 1000)
				{
					lastPrice = ins.LastQuote.Ask;
				}
				else
				{
					lastPrice = ins.Level1.getLastPrice(priceMode);
				}
			}
		}

		public event EventHandler NeedRedraw;

		private void acou()
		{
			security?.SubscribeListener(this, QuoteEvent.QUOTE3);
		}

		private void acov()
		{
			security?.UnsubscribeListener(this, QuoteEvent.QUOTE3);
		}

		public void newQuote(QuoteMessage message)
		{
			double newPrice = 0.0;
			if (message is Quote1Message quote1Message)
			{
				effectivePrice = SecurityCalculator.GetEffectivePrice(priceMode, security);
				bid = quote1Message.Bid;
				ask = quote1Message.Ask;
				// With source 4, bid and ask are still stored for aggressor classification, but
				// nothing is plotted from Quote1.
				if (PriceSource == 4)
				{
					return;
				}
				if (PriceSource == 1 && lastPrice != quote1Message.Bid)
				{
					newPrice = quote1Message.Bid;
					lastPrice = newPrice;
				}
				if (PriceSource == 1000 && lastPrice != quote1Message.Ask)
				{
					newPrice = quote1Message.Ask;
					lastPrice = newPrice;
				}
			}
			else if (message is Quote3Message quote3Message)
			{
				if (PriceSource == 1 || PriceSource == 1000)
				{
					return;
				}
				AggressorSide side = ScalperControl.ClassifyAggressor(quote3Message, bid, ask);
				// A repeated trade price still adds a point if the aggressor side has changed.
				if (lastPrice != quote3Message.Price || side != lastAggressor)
				{
					newPrice = quote3Message.Price;
					lastPrice = newPrice;
					lastAggressor = side;
				}
			}
			if (newPrice != 0.0)
			{
				PriceLevel level = new PriceLevel(newPrice);
				lock (levels)
				{
					levels.Add(level);
					// Once there are more than 2000 levels, the oldest are removed from the front.
					while (levels.Count > maxLevels)
					{
						levels.RemoveAt(0);
					}
				}
			}
			if (security != null)
			{
				double changePercent = Utils.ParseDoubleOrDefault(security.Level1.getChangePercent(AppContext2.AppContext.CurrentUser().GetSettings().ChangePercentBase, false), double.NaN);
				// If the change cannot be parsed, the previous text is kept.
				changeText = (!double.IsNaN(changePercent) ? (changePercent.ToString("F2") + "%") : changeText);
			}
			if (NeedRedraw != null)
			{
				NeedRedraw(this, EventArgs.Empty);
			}
		}

		public void Dispose()
		{
			// Going through the setter unsubscribes and clears the history before the drawing
			// objects are freed.
			Security = null;
			linePen?.Dispose();
			labelBackBrush?.Dispose();
			labelTextBrush?.Dispose();
		}
	}
}
