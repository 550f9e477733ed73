/*
 * Draws trades as colored circles at their price rows, placed right to left from the newest trade.
 * Trades below Min lots are skipped. Trades at or above Big lots get a circle wide enough for
 * their formatted size text. Each color setter replaces its brush, and ThemeChanged sets all six
 * colors from the palette. The constructor creates no brushes, so ThemeChanged or the setters must
 * run before DrawTrades.
 */
using Localization;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Calendar;
using AccountsUi;

namespace App.Scalper
{
	public partial class TimeSalesBubbleRenderer : IDrawable
	{
		/// <summary>
		/// Each color setter disposes the old brush before making a new one, so repeated theme
		/// changes do not pile up brushes.
		/// </summary>
		public Color SellBackColor
		{
			get { return sellBackColor; }
			set
			{
				this.sellBackColor = value;
				if (this.sellBackBrush != null) this.sellBackBrush.Dispose();
				this.sellBackBrush = new SolidBrush(this.sellBackColor);
			}
		}

		public Color BuyBackColor
		{
			get { return buyBackColor; }
			set
			{
				this.buyBackColor = value;
				if (this.buyBackBrush != null) this.buyBackBrush.Dispose();
				this.buyBackBrush = new SolidBrush(this.buyBackColor);
			}
		}

		public Color SpreadBackColor
		{
			get { return spreadBackColor; }
			set
			{
				this.spreadBackColor = value;
				if (this.spreadBackBrush != null) this.spreadBackBrush.Dispose();
				this.spreadBackBrush = new SolidBrush(this.spreadBackColor);
			}
		}

		public Color SellTextColor
		{
			get { return sellTextColor; }
			set
			{
				this.sellTextColor = value;
				if (this.sellTextBrush != null) this.sellTextBrush.Dispose();
				this.sellTextBrush = new SolidBrush(this.sellTextColor);
			}
		}

		public Color BuyTextColor
		{
			get { return buyTextColor; }
			set
			{
				this.buyTextColor = value;
				if (this.buyTextBrush != null) this.buyTextBrush.Dispose();
				this.buyTextBrush = new SolidBrush(this.buyTextColor);
			}
		}

		public Color SpreadTextColor
		{
			get { return spreadTextColor; }
			set
			{
				this.spreadTextColor = value;
				if (this.spreadTextBrush != null) this.spreadTextBrush.Dispose();
				this.spreadTextBrush = new SolidBrush(this.spreadTextColor);
			}
		}

		/// <summary>
		/// Big and Min are lot multiples. Trades between them get a plain 6-pixel dot, and the
		/// formatter centers the text on one line.
		/// </summary>
		public TimeSalesBubbleRenderer(ChartScale scale)
		{
			this.Big = 3d;
			this.Min = 1d;

			this.Formatter = new StringFormat();
			dotSize = 6;

			this.scale = scale;

			this.Formatter.LineAlignment = StringAlignment.Center;
			this.Formatter.Alignment = StringAlignment.Center;
			this.Formatter.FormatFlags = StringFormatFlags.NoWrap;
		}

		public void ThemeChanged()
		{
			SellBackColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_TimeSales_SellBackGroundColor;
			SellTextColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_TimeSales_SellTextColor;

			BuyBackColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_TimeSales_BuyBackGroundColor;
			BuyTextColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_TimeSales_BuyTextColor;

			SpreadBackColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_TimeSales_SpreadBackGroundColor;
			SpreadTextColor = AppContext2.ThemeManager.Current2().ThemePalette.Scalper_TimeSales_SpreadTextColor;
		}

		public void DrawTrades(Graphics gr, Rectangle rect, TradeRecord[] items, double bid, double ask, Instrument2 ins, LotsMode ShowSizeInLots, bool RoundSizeWithPrecision, int RoundSizeWithPrecision_Value)
		{
			try
			{
				gr.SetClip(rect);
				gr.SmoothingMode = SmoothingMode.AntiAlias;

				int Left = rect.Right - 2;

				for (int i = items.Length - 1; i >= 0; i--)
				{
					TradeRecord item = items[i];

					// Skipped trades take no horizontal space. With a LotSize of 100000 and Min at
					// 1, trades under 100000 are not drawn.
					if (!(item.Trade.Size < this.Min * ins.LotSize))
					{
						int sz = dotSize;

						bool actuallyWrite = false;

						string sizeStr = App.Assets.Level2QuoteRow.FormatSize(item.Trade.Size, ShowSizeInLots, RoundSizeWithPrecision, RoundSizeWithPrecision_Value, ins);

						if (item.Trade.Size >= this.Big * ins.LotSize)
						{
							// The circle's diameter is the text width plus 6, rounded. A text
							// width of 20.4 gives 26.
							sz = (int)Math.Round((double)(gr.MeasureString(sizeStr, this.font)
															.Width + 6));
							actuallyWrite = true;
						}

						// Centers the circle in its row. With a RowHeight of 16 and a size of 6,
						// the circle's top is 5 pixels below the row's top.
						int y = scale.PriceToY(item.Trade.Price, rect.Y) + scale.RowHeight / 2 - sz / 2;

						SolidBrush brush;
						SolidBrush brush2;

						// Any aggressor other than Sell or Buy uses the spread colors.
						if (item.Aggressor == AggressorSide.Sell)
						{
							brush = sellBackBrush;
							brush2 = sellTextBrush;
						}
						else if (item.Aggressor == AggressorSide.Buy)
						{
							brush = buyBackBrush;
							brush2 = buyTextBrush;
						}
						else
						{
							brush = spreadBackBrush;
							brush2 = spreadTextBrush;
						}

						Rectangle r = new Rectangle(Left - sz, y, sz, sz);

						gr.FillEllipse(brush, r);

						if (actuallyWrite)
						{
							// Moves the text box 1 pixel right and down inside the circle before
							// drawing the size.
							r.X += 1;
							r.Y += 1;
							gr.DrawString(sizeStr, this.font, brush2, r, this.Formatter);
						}

						// Leaves a 2-pixel gap between circles. Drawing stops once the next
						// position passes the left edge, and the clip cuts off any part of the
						// last circle that falls outside.
						Left -= sz + 2;

						if (Left < rect.Left)
							break;
					}
				}

				gr.SmoothingMode = SmoothingMode.None;
				gr.ResetClip();
			}
			catch
			{
			}
		}
	}
}
