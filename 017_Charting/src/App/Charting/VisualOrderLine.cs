/*
 * Draws and drives the limit leg of a stop-limit order on a chart, on top of what the base
 * OrderLine does for the order's own price. Draw works out the limit price, shifted with the stop
 * while the stop is dragged, and turns it into a Y through the main series' data mode. It then
 * lays out marker, type, quantity, price and close boxes in fields that GetCurrentSelection reads
 * for hit-testing, so hits follow the last paint. ProcessNewPosition tracks a limit drag and moves
 * linked stop-loss, trailing and take-profit tools by the same tick offset. ProcessMoveFinish
 * sends the rounded limit price as a ChangeOrder request.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using TradeControls.Drawing;
using TradeControls.Text;
using TradeLogic.Charting;
using TradeLogic.Orders;

namespace App.Charting
{
	/// <summary>
	/// Adds the limit-price row to the base order line; every cast to StopLimitOrder assumes the
	/// active order is one, and another order type would throw InvalidCastException.
	/// </summary>
	internal class VisualOrderLine : OrderLine
	{
		/// <summary>
		/// Hit boxes set by Draw; each is Rectangle.Empty when its part is not drawn, so Contains
		/// never matches it in GetCurrentSelection.
		/// </summary>
		private Rectangle limitMarkerRect;
		
		private Rectangle limitTypeRect;
		
		private Rectangle limitQuantityRect;
		
		private Rectangle limitPriceRect;
		
		private Rectangle limitCloseRect;
		
		/// <summary>
		/// Price last sent in a ChangeOrder request, or -1 when none.
		/// </summary>
		private double pendingPrice;
		
		/// <summary>
		/// Limit price being dragged, or derived from the stop drag; -1 until first set. Draw,
		/// LimitPriceText and the linked tools read it while dragging.
		/// </summary>
		private double limitPrice;
		
		/// <summary>
		/// Set by Draw when the order or limit Y lies outside the clip; GetToolViewStyle switches
		/// to the outline style on it.
		/// </summary>
		private bool isOffscreen;
		
		/// <summary>
		/// Shown in place of the limit price while IsInvalidPrice is set; filled by Localize.
		/// </summary>
		private string invalidPriceText;
		
		public double CurrentPrice => ((StopLimitOrder)this.ActiveOrder).GetLimitPrice();
		
		public VisualOrderLine(IOrder order, AdvancedChartPanelContext advancedChartPanelContext, ChartRenderer renderer) : base(order, advancedChartPanelContext, renderer)
		{
			this.limitMarkerRect = Rectangle.Empty;
			this.limitTypeRect = Rectangle.Empty;
			this.limitQuantityRect = Rectangle.Empty;
			this.limitPriceRect = Rectangle.Empty;
			this.limitCloseRect = Rectangle.Empty;
			// -1.0 is the "no price" sentinel used throughout for the prices.
			this.pendingPrice = -1.0;
			this.limitPrice = -1.0;
			this.invalidPriceText = string.Empty;
		}
		
		public override void Draw(Graphics gr, DockContainer window, DrawParameters param)
		{
			if (!this.ToolSettings.Visible || this.TradeOrder == null)
			{
				return;
			}
			// Horizontal clip edges bound the label X and the right end of the limit line.
			int num = (int)gr.ClipBounds.Left;
			int num2 = (int)gr.ClipBounds.Right;
			try
			{
				// The box row starts at the first point's X but never closer than 9 px to the left
				// clip edge; AlignLeft pins it 15 px in.
				int currentX = this.Points[0][0];
				if (currentX < num + 9)
				{
					currentX = num + 9;
				}
				if (this.ToolSettings.AlignLeft)
				{
					currentX = num + 15;
				}
				int num3 = this.Points[0][1];
				// Skips painting when both the X and the right clip edge are negative, or the
				// order Y is at the ±999999999.9999999 range limits.
				if (currentX < 0 && num2 < 0 || num3 >= 999999999.9999999 || num3 <= -999999999.9999999)
				{
					return;
				}
				// While the stop is dragged the limit keeps its gap to the stop: stop 105, limit
				// 106, moving price 110 gives 110 - (105 - 106) = 111.
				double num4 = (this.MovingPrice != -1.0) ? (this.MovingPrice - (this.ActiveOrder.GetPrice() - ((StopLimitOrder)this.ActiveOrder).GetLimitPrice())) : ((StopLimitOrder)this.ActiveOrder).GetLimitPrice();
				// During a limit drag ProcessNewPosition owns LimitLineY, so it is only recomputed
				// here when not dragging; a data mode other than these three leaves it unchanged.
				if (!this.IsDragging)
				{
					switch ((window.Chart.MainPanel.MainSeries != null) ? window.Chart.MainPanel.MainSeries.DataMode : DataMode.Trades)
					{
					case DataMode.Trades:
						this.LimitLineY = (int)Math.Round(window.PriceScale.PriceToY(num4), 0);
						break;
					case DataMode.Ask:
						this.LimitLineY = (int)Math.Round(window.PriceScale.PriceToY(window.Chart.MainPanel.MainSeries.AskConverter.ToDisplayPrice(num4)), 0);
						break;
					case DataMode.Bid:
						this.LimitLineY = (int)Math.Round(window.PriceScale.PriceToY(window.Chart.MainPanel.MainSeries.BidConverter.ToDisplayPrice(num4)), 0);
						break;
					}
				}
				// Offscreen if either the stop Y or the limit Y falls outside the clip.
				this.isOffscreen = !gr.ClipBounds.Contains((float)currentX, (float)num3) || !gr.ClipBounds.Contains((float)currentX, (float)this.LimitLineY);
				// Once the limit is activated the base stop line is not drawn, and the connector
				// and offscreen label are skipped.
				bool flag = this.TradeOrder.IsActivatedLimit;
				if (!flag)
				{
					base.Draw(gr, window, param);
				}
				// With a line offscreen, a label pinned to the top or bottom edge points toward
				// it.
				if (this.isOffscreen && !flag)
				{
					bool flag2 = gr.ClipBounds.Contains((float)currentX, (float)this.LimitLineY);
					// Nothing is drawn when there is no label to show and the limit line is not
					// visible either.
					if (!this.labelVisible && !flag2)
					{
						return;
					}
					int num5 = this.labelVisible ? this.LimitLineY : num3;
					// The direction is taken before the Y is snapped: any Y at or past the bottom
					// goes 28 px above it, any other Y goes 3 px below the top.
					bool top = num5 < gr.ClipBounds.Top;
					num5 = (int)((num5 >= (int)gr.ClipBounds.Bottom) ? (gr.ClipBounds.Bottom - 23f - 5f) : (gr.ClipBounds.Top + 3f));
					string infoStr = this.labelVisible ? this.LimitPriceText : this.DescriptionText();
					// Width is 55 px for icon and type text plus the measured text plus 10 px
					// padding, which keeps the info text area of DrawOrderLabel at least 3 px
					// wide.
					this.LinkRectangle = new Rectangle(this.labelVisible ? (currentX + 41) : currentX, num5, 55 + (int)gr.MeasureString(infoStr, VisualTradingTool.ChartSettings).Width + 10, 23);
					VisualOrderLine.DrawOrderLabel(gr, top, this.Selection.Highlight != 0, this.LinkRectangle, this.labelVisible ? 10030 : 10033, infoStr);
					// When the limit line is offscreen too, only a connector from the price box to
					// the label is drawn and the cleared boxes stop hits on parts that were not
					// painted.
					if (!flag2)
					{
						bool flag3 = this.TradeOrder.GetOrderSide() == 10000;
						gr.DrawLines(VisualTradingTool.SellPen, new Point[]
						{
							new Point(this.PriceRectangle.Left + 5, flag3 ? this.PriceRectangle.Top : this.PriceRectangle.Bottom),
							new Point(this.PriceRectangle.Left + 5, this.LinkRectangle.Top + this.LinkRectangle.Height / 2),
							new Point(this.LinkRectangle.Left, this.LinkRectangle.Top + this.LinkRectangle.Height / 2)
						});
						this.OrderRectangle = (this.PriceRectangle = (this.QuantityRectangle = (this.CloseRectangle = (this.StopLossRectangle = (this.TakeProfitRectangle = (this.limitMarkerRect = (this.limitTypeRect = (this.limitQuantityRect = (this.limitPriceRect = Rectangle.Empty)))))))));
						return;
					}
				}
				else
				{
					// No offscreen label, so LinkRectangle is cleared and LimitLink can no longer
					// be hit.
					this.LinkRectangle = Rectangle.Empty;
				}
				// Row begins 41 px right of the order box when the label is shown, else 41 px
				// right of the line X.
				int num6 = (this.labelVisible ? this.OrderRectangle.X : currentX) + 41;
				// Marker is 24 px tall centred on the limit Y (Y - 12); the 23 px type box sits
				// one pixel lower beside it.
				this.limitMarkerRect = new Rectangle(num6, this.LimitLineY - 12, 11, 24);
				this.limitTypeRect = new Rectangle(this.limitMarkerRect.Right, this.limitMarkerRect.Y + 1, 55, 23);
				Image image = null, image2 = null;
				SolidBrush brush = null;
				Brush brush2 = null;
				Pen pen = null, pen2 = null;
				this.GetToolViewStyle(out brush, out brush2, out pen2, out pen, out image, out image2);
				OrderLine.DrawButtonGroup(gr, brush, pen, this.limitMarkerRect);
				gr.FillRectangle(brush, this.limitTypeRect);
				gr.DrawLine(pen, this.limitTypeRect.Right - 1, this.limitTypeRect.Top, this.limitTypeRect.Right - 1, this.limitTypeRect.Bottom - 1);
				// The order icon is centred in the leftmost 20 px of the type box, and "LMT" fills
				// the rest.
				gr.DrawImageUnscaledAndClipped(image, new Rectangle(DrawingUtils.GetCenteredLocation(new Rectangle(this.limitTypeRect.Location, new Size(20, this.limitTypeRect.Height)), image.Size), image.Size));
				gr.DrawString("LMT", VisualTradingTool.ChartSettings, brush2, new Rectangle(this.limitTypeRect.X + 20, this.limitTypeRect.Y, this.limitTypeRect.Width - 20, this.limitTypeRect.Height), TextFormats.Centered);
				if (!flag)
				{
					// Connector runs from the stop price box (or the offscreen label) to the
					// marker's middle, leaving from the box edge that faces the marker.
					num6 = (this.labelVisible ? (this.PriceRectangle.Left + 5) : (currentX + 10));
					int num7 = (this.PriceRectangle.Top < this.limitMarkerRect.Top) ? (this.labelVisible ? this.PriceRectangle.Bottom : this.LinkRectangle.Bottom) : (this.labelVisible ? this.PriceRectangle.Top : this.LinkRectangle.Top);
					gr.DrawLines(VisualTradingTool.SellPen, new Point[]
					{
						new Point(num6, num7),
						new Point(num6, this.limitMarkerRect.Top + this.limitMarkerRect.Height / 2),
						new Point(this.limitMarkerRect.Left, this.limitMarkerRect.Top + this.limitMarkerRect.Height / 2)
					});
				}
				if (!this.Collapsed)
				{
					bool quantityInLots = SettingsManager.GetInstance().GetTradingSettings().QuantityInLots();
					// Quantity is shown in lots or, when the setting is off, in units as lots
					// times the instrument's LotSize.
					double value = quantityInLots ? this.TradeOrder.GetQuantity() : (this.TradeOrder.GetQuantity() * this.TradeOrder.GetInstrument().LotSize);
					string quantityText = QuantityFormatter.Format(this.TradeOrder.Instrument, value, quantityInLots, this.TradeOrder.Account);
					this.limitQuantityRect = new Rectangle(this.limitTypeRect.Right, this.limitTypeRect.Top, (int)gr.MeasureString(quantityText, VisualTradingTool.ChartSettings).Width + 10, this.limitTypeRect.Height);
					gr.FillRectangle(brush, this.limitQuantityRect);
					gr.DrawLine(pen, this.limitQuantityRect.Right - 1, this.limitQuantityRect.Top, this.limitQuantityRect.Right - 1, this.limitQuantityRect.Bottom - 1);
					gr.DrawString(quantityText, VisualTradingTool.ChartSettings, brush2, this.limitQuantityRect, TextFormats.Centered);
					string priceText = this.LimitPriceText;
					this.limitPriceRect = new Rectangle(this.limitQuantityRect.Right, this.limitQuantityRect.Top, (int)gr.MeasureString(priceText, VisualTradingTool.ChartSettings).Width + 10, this.limitQuantityRect.Height);
					gr.FillRectangle(brush, this.limitPriceRect);
					gr.DrawLine(pen, this.limitPriceRect.Right - 1, this.limitPriceRect.Top, this.limitPriceRect.Right - 1, this.limitPriceRect.Bottom - 1);
					gr.DrawString(priceText, VisualTradingTool.ChartSettings, brush2, this.limitPriceRect, TextFormats.Centered);
					// The close button only appears for an activated limit, when the chart is not
					// read-only, cancel or close is allowed and trading is not locked.
					if (!param.Context.Settings.IsReadOnly && (this.AllowCancelOrder || this.AllowClosePosition) && !Utils.IsTradingLocked() && flag)
					{
						// Square button as wide as the row is high, one pixel taller and raised by
						// one, placed right after the price box.
						this.limitCloseRect = this.limitPriceRect;
						this.limitCloseRect.Width = this.limitCloseRect.Height;
						this.limitCloseRect.Height++;
						this.limitCloseRect.Y--;
						this.limitCloseRect.X = this.limitPriceRect.Right;
						DrawingUtils.DrawRoundedButton(gr, brush, null, this.limitCloseRect, null, AdvancedButtonGroupLocation.RightGroup, true, 7);
						gr.DrawImageUnscaled(image2, DrawingUtils.GetCenteredLocation(this.limitCloseRect, image2.Size));
					}
					else
					{
						this.limitCloseRect = Rectangle.Empty;
					}
					// A stop-loss placeholder is drawn only while the order has none and may get
					// one; otherwise its box and price are cleared to -1 so stale hits cannot
					// occur.
					if (!this.TradeOrder.HasSL && this.CanModifyStopLoss && !param.Context.Settings.IsReadOnly)
					{
						this.DrawSlTpLabel(gr, true, window.ShowOrderLabels, ref this.StopLossPrice, ref this.StopLossRectangle, this.limitTypeRect);
					}
					else
					{
						this.StopLossRectangle = Rectangle.Empty;
						this.StopLossPrice = -1.0;
					}
					if (!this.TradeOrder.HasTP && this.CanModifyTakeProfit && !param.Context.Settings.IsReadOnly)
					{
						this.DrawSlTpLabel(gr, false, window.ShowOrderLabels, ref this.TakeProfitPrice, ref this.TakeProfitRectangle, this.limitTypeRect);
					}
					else
					{
						this.TakeProfitRectangle = Rectangle.Empty;
						this.TakeProfitPrice = -1.0;
					}
				}
				else
				{
					// Collapsed rows keep only marker and type, so the other boxes are cleared for
					// hit-testing.
					this.limitQuantityRect = Rectangle.Empty;
					this.limitPriceRect = Rectangle.Empty;
					this.limitCloseRect = Rectangle.Empty;
				}
				// Right end of the box row; cleared boxes add 0. Marker left 100 with widths 11,
				// 55, 60, 40 and no close button gives 266.
				int num8 = this.limitMarkerRect.Left + this.limitMarkerRect.Width + this.limitTypeRect.Width + this.limitPriceRect.Width + this.limitQuantityRect.Width + this.limitCloseRect.Width;
				// The line to the right clip edge is skipped when the row reaches within 3 px of
				// it.
				bool flag4 = num8 > num2 - 3;
				int num9 = this.limitTypeRect.Top + this.limitTypeRect.Height / 2;
				if (!flag4)
				{
					gr.DrawLine(pen2, num8, num9, num2, num9);
				}
				// While the stop is dragged, a line also runs from just left of the row back to X
				// 0 at the limit Y.
				if (this.MovingPrice != -1.0)
				{
					gr.DrawLine(pen2, currentX - 8 - 5, num9, 0, num9);
				}
				if (!this.Collapsed || this.IsDragging || this.Hovered)
				{
					// Side code 10000 picks BuyBrush, other codes SellBrush, and a drag overrides
					// both with gray.
					SolidBrush labelBrush = (this.TradeOrder.GetOrderSide() == 10000) ? VisualTradingTool.BuyBrush : VisualTradingTool.SellBrush;
					if (this.IsDragging)
					{
						labelBrush = VisualTradingTool.GrayBrush;
					}
					// The label text is formatted from the order price before any Ask/Bid
					// conversion; only the label's position uses the converted display price.
					double num10 = this.IsDragging ? this.limitPrice : ((this.MovingLimitPrice != -1.0) ? this.MovingLimitPrice : ((StopLimitOrder)this.ActiveOrder).GetLimitPrice());
					string text = this.TradeOrder.Instrument.formatPrice(num10, true);
					switch ((window.Chart.MainPanel.MainSeries != null) ? window.Chart.MainPanel.MainSeries.DataMode : DataMode.Trades)
					{
					case DataMode.Ask:
						num10 = window.Chart.MainPanel.MainSeries.AskConverter.ToDisplayPrice(num10);
						break;
					case DataMode.Bid:
						num10 = window.Chart.MainPanel.MainSeries.BidConverter.ToDisplayPrice(num10);
						break;
					}
					param.Labels.Add(new ChartLabel(LabelKind.RightBoundary, num10, labelBrush, text, null, null, null, -1));
				}
			}
			catch
			{
			}
		}
		
		/// <summary>
		/// Starts from the base hit area and lets the limit boxes override it in this order, so
		/// overlapping boxes resolve to the first listed.
		/// </summary>
		protected override HitArea GetCurrentSelection(int x, int y)
		{
			HitArea area = base.GetCurrentSelection(x, y);
			if (this.limitTypeRect.Contains(x, y))
			{
				area = HitArea.LimitType;
			}
			else if (this.limitPriceRect.Contains(x, y))
			{
				area = HitArea.LimitPrice;
			}
			else if (this.limitQuantityRect.Contains(x, y))
			{
				area = HitArea.LimitQuantity;
			}
			else if (this.limitMarkerRect.Contains(x, y))
			{
				area = HitArea.LimitMarker;
			}
			else if (this.LinkRectangle.Contains(x, y))
			{
				area = HitArea.LimitLink;
			}
			else if (this.limitCloseRect.Contains(x, y))
			{
				area = HitArea.CloseButton;
			}
			// Base label hits are reported as the order body on this line.
			if (area == HitArea.OrderLabel)
			{
				area = HitArea.OrderBody;
			}
			return area;
		}
		
		/// <summary>
		/// A press on the marker, type or price box drags the limit; any other area is passed to
		/// the base, which moves the stop.
		/// </summary>
		public override void ProcessNewPosition(DockContainer window, int x, int y, CashItemSeries cashItemSeries = null)
		{
			HitArea area = ((SelectionState)(object)this.Selection).HoverArea;
			if (area == HitArea.LimitMarker || area == HitArea.LimitType || area == HitArea.LimitPrice)
			{
				this.IsDragging = true;
				this.IsInvalidPrice = false;
				double num = 0.0;
				// Without series info the price is read as Trades; Ask and Bid prices are taken
				// back from display prices to order prices.
				DataMode dataType = (cashItemSeries?.SeriesInfo != null) ? cashItemSeries.SeriesInfo.DataMode : DataMode.Trades;
				switch (dataType)
				{
				case DataMode.Trades:
					num = window.PriceScale.YToPrice(y);
					break;
				case DataMode.Ask:
					if (cashItemSeries?.SeriesInfo != null)
					{
						num = cashItemSeries.SeriesInfo.AskConverter.FromDisplayPrice(window.PriceScale.YToPrice(y));
					}
					break;
				case DataMode.Bid:
					if (cashItemSeries?.SeriesInfo != null)
					{
						num = cashItemSeries.SeriesInfo.BidConverter.FromDisplayPrice(window.PriceScale.YToPrice(y));
					}
					break;
				}
				// The mouse Y is snapped to the scale by turning the new price back into a Y, so
				// the line sits exactly on the price being sent.
				if (this.AllowModify)
				{
					this.limitPrice = num;
					this.LimitLineY = y;
					switch (dataType)
					{
					case DataMode.Trades:
						this.LimitLineY = (int)Math.Round(window.PriceScale.PriceToY(this.limitPrice), 0);
						break;
					case DataMode.Ask:
						this.LimitLineY = (int)Math.Round(window.PriceScale.PriceToY(window.Chart.MainPanel.MainSeries.AskConverter.ToDisplayPrice(this.limitPrice)), 0);
						break;
					case DataMode.Bid:
						this.LimitLineY = (int)Math.Round(window.PriceScale.PriceToY(window.Chart.MainPanel.MainSeries.BidConverter.ToDisplayPrice(this.limitPrice)), 0);
						break;
					}
				}
				// Linked tools follow the limit keeping their tick offset; the take-profit branch
				// returns after updating it.
				if (this.TradeOrder.HasLinkedOrders())
				{
					if (this.CanModifyStopLoss)
					{
						this.UpdateLinkedTool(this.StopLossTool, window, y, cashItemSeries, dataType);
						this.UpdateLinkedTool(this.TrailingStopTool, window, y, cashItemSeries, dataType);
					}
					if (this.TakeProfitTool != null && this.CanModifyTakeProfit)
					{
						// Same offset logic as UpdateLinkedTool, applied inline to the take-profit
						// tool.
						double last = ((StopLimitOrder)this.ActiveOrder).GetLimitPrice();
						decimal d = this.TradeOrder.Instrument.CaclulateTicks(last, (decimal)this.TakeProfitTool.Price - (decimal)last, false);
						double newPrice = this.limitPrice;
						this.TakeProfitTool.MovingPrice = (double)this.TradeOrder.Instrument.CalculatePrice((double)this.TradeOrder.Instrument.RoundPriceToNearestPointSize(newPrice), d * Math.Sign(this.TakeProfitTool.Price - last), false);
						switch (dataType)
						{
						case DataMode.Trades:
							this.TakeProfitTool.MovingY = (int)Math.Round(window.PriceScale.PriceToY(this.TakeProfitTool.MovingPrice), 0);
							break;
						case DataMode.Ask:
							this.TakeProfitTool.MovingY = (int)Math.Round(window.PriceScale.PriceToY(cashItemSeries.SeriesInfo.AskConverter.ToDisplayPrice(this.TakeProfitTool.MovingPrice)), 0);
							break;
						case DataMode.Bid:
							this.TakeProfitTool.MovingY = (int)Math.Round(window.PriceScale.PriceToY(cashItemSeries.SeriesInfo.BidConverter.ToDisplayPrice(this.TakeProfitTool.MovingPrice)), 0);
							break;
						}
						this.TakeProfitTool.IsMoving = true;
						this.TakeProfitTool.DragPrice = newPrice;
						this.TakeProfitTool.DragY = y;
						return;
					}
				}
			}
			else
			{
				base.ProcessNewPosition(window, x, y, cashItemSeries);
				// Keeps the limit tracking the stop drag with the same gap as Draw, rounded to the
				// instrument's point size before it is shown.
				this.limitPrice = (this.MovingPrice != -1.0) ? (this.MovingPrice - (this.ActiveOrder.GetPrice() - ((StopLimitOrder)this.ActiveOrder).GetLimitPrice())) : ((StopLimitOrder)this.ActiveOrder).GetLimitPrice();
				this.limitPrice = (double)this.TradeOrder.Instrument.RoundPriceToNearestPointSize(this.limitPrice);
				switch ((window.Chart.MainPanel.MainSeries != null) ? window.Chart.MainPanel.MainSeries.DataMode : DataMode.Trades)
				{
				case DataMode.Trades:
					this.LimitLineY = (int)Math.Round(window.PriceScale.PriceToY(this.limitPrice), 0);
					return;
				case DataMode.Ask:
					this.LimitLineY = (int)Math.Round(window.PriceScale.PriceToY(window.Chart.MainPanel.MainSeries.AskConverter.ToDisplayPrice(this.limitPrice)), 0);
					return;
				case DataMode.Bid:
					this.LimitLineY = (int)Math.Round(window.PriceScale.PriceToY(window.Chart.MainPanel.MainSeries.BidConverter.ToDisplayPrice(this.limitPrice)), 0);
					return;
				default:
					return;
				}
			}
		}
		
		/// <summary>
		/// Moves a linked tool so it stays the same CaclulateTicks distance from the new limit as
		/// from the current one, on the same side: a tool below the limit gives Math.Sign -1 and
		/// stays below.
		/// </summary>
		private void UpdateLinkedTool(StopLossTakeProfitTool trade, DockContainer window, int y, CashItemSeries cashItemSeries, DataMode dataType)
		{
			if (trade == null)
			{
				return;
			}
			double y2 = ((StopLimitOrder)this.ActiveOrder).GetLimitPrice();
			decimal d = this.TradeOrder.Instrument.CaclulateTicks(y2, (decimal)trade.Price - (decimal)y2, false);
			double newPrice = this.limitPrice;
			// The offset is applied from the rounded new limit, while DragPrice keeps the
			// unrounded one and DragY the raw mouse Y.
			trade.MovingPrice = (double)this.TradeOrder.Instrument.CalculatePrice((double)this.TradeOrder.Instrument.RoundPriceToNearestPointSize(newPrice), d * Math.Sign(trade.Price - y2), false);
			switch (dataType)
			{
			case DataMode.Trades:
				trade.MovingY = (int)Math.Round(window.PriceScale.PriceToY(trade.MovingPrice), 0);
				break;
			case DataMode.Ask:
				trade.MovingY = (int)Math.Round(window.PriceScale.PriceToY(cashItemSeries.SeriesInfo.AskConverter.ToDisplayPrice(trade.MovingPrice)), 0);
				break;
			case DataMode.Bid:
				trade.MovingY = (int)Math.Round(window.PriceScale.PriceToY(cashItemSeries.SeriesInfo.BidConverter.ToDisplayPrice(trade.MovingPrice)), 0);
				break;
			}
			trade.IsMoving = true;
			trade.DragPrice = newPrice;
			trade.DragY = y;
		}
		
		/// <summary>
		/// Ends a limit drag by sending the new price; an invalid price resets all drag flags
		/// without sending anything.
		/// </summary>
		public override void ProcessMoveFinish()
		{
			try
			{
				HitArea area = ((SelectionState)(object)this.Selection).HoverArea;
				if (area == HitArea.LimitMarker || area == HitArea.LimitType || area == HitArea.LimitPrice)
				{
					OrderCallback onAborted = new OrderCallback(this.ResetTradeState);
					if (this.IsInvalidPrice)
					{
						this.MouseState.IsMoving = false;
						this.IsMovingStopLoss = false;
						this.IsMovingTakeProfit = false;
						this.IsDragging = false;
						this.ResetAndUpdate();
						this.ResetMouse();
						return;
					}
					if (this.TradeOrder != null)
					{
						// Rounded with the instrument when one is present, raw otherwise; the same
						// value is kept in pendingPrice and sent.
						double num = (this.TradeOrder.Instrument != null) ? this.TradeOrder.Instrument.roundPrice(this.limitPrice) : this.limitPrice;
						OrderCallback onEdited = new OrderCallback(this.ResetAndUpdate);
						this.pendingPrice = num;
						// ResetAndUpdate runs when the edit completes, ResetTradeState when it is
						// aborted.
						this.TradingController.ChartVisualTrading(this.TradeOrder, OrderOperation.ChangeOrder, new OrderOperationData
						{
							Price = num,
							OnEdited = onEdited,
							OnAborted = onAborted
						});
					}
				}
				else
				{
					base.ProcessMoveFinish();
				}
			}
			catch
			{
				// Any failure drops pending values and ends the move, so the tool is not left in a
				// moving state.
				this.ClearPendingValues();
				this.MouseState.IsMoving = false;
			}
		}
		
		internal override Cursor GetCursor(ChartMouseArgs e)
		{
			// Falls back to the pressed area when nothing is hovered, so the drag cursor stays
			// while the pointer leaves the boxes.
			switch ((((SelectionState)(object)this.Selection).HoverArea == HitArea.None) ? ((SelectionState)(object)this.Selection).PressedArea : ((SelectionState)(object)this.Selection).HoverArea)
			{
			case HitArea.OrderLine:
			case HitArea.OrderBody:
			case HitArea.OrderLabel:
			case HitArea.LimitMarker:
			case HitArea.LimitType:
			case HitArea.LimitPrice:
				// Returns null for areas this tool may not change.
				if (!this.AllowModify)
				{
					return null;
				}
				if (!this.MouseState.IsMoving)
				{
					return VisualTradingTool.MoveCursor;
				}
				return VisualTradingTool.MoveActiveCursor;
			case HitArea.LimitQuantity:
				if (!this.AllowModify)
				{
					return null;
				}
				return VisualTradingTool.HoverCursor;
			case HitArea.StopLossLink:
				if (!this.CanModifyStopLoss)
				{
					return null;
				}
				if (!this.IsInvalidPrice)
				{
					if (!this.MouseState.IsMoving)
					{
						return VisualTradingTool.MoveCursor;
					}
					return VisualTradingTool.MoveActiveCursor;
				}
				// Cursors.No shows that releasing here would send an invalid price.
				return Cursors.No;
			case HitArea.TakeProfitLink:
				if (!this.CanModifyTakeProfit)
				{
					return null;
				}
				if (!this.IsInvalidPrice)
				{
					if (!this.MouseState.IsMoving)
					{
						return VisualTradingTool.MoveCursor;
					}
					return VisualTradingTool.MoveActiveCursor;
				}
				return Cursors.No;
			default:
				return null;
			}
		}
		
		protected override void ResetMouse()
		{
			base.ResetMouse();
			// -1 marks the limit line as unplaced until it is next computed.
			this.LimitLineY = -1;
		}
		
		public override void ProcessClick()
		{
			// Acts only when the press and release are on the same area; the mouse is reset either
			// way.
			if (((SelectionState)(object)this.Selection).HoverArea == ((SelectionState)(object)this.Selection).PressedArea)
			{
				switch (((SelectionState)(object)this.Selection).HoverArea)
				{
				case HitArea.LimitType:
					this.Collapsed = !this.Collapsed;
					break;
				case HitArea.LimitLink:
				{
					OrderOperationData e = new OrderOperationData
					{
						Price = this.labelVisible ? ((StopLimitOrder)this.ActiveOrder).GetLimitPrice() : this.ActiveOrder.GetPrice()
					};
					this.TradingController.ChartVisualTrading(this.TradeOrder, OrderOperation.ScrollToPrice, e);
					this.ResetMouse();
					break;
				}
				default:
					base.ProcessClick();
					break;
				}
			}
			this.ResetMouse();
		}
		
		public override string DescriptionText()
		{
			// Stop price text, using the moving price during a drag, rounded to the point size.
			double value = (double)this.TradeOrder.Instrument.RoundPriceToNearestPointSize((this.IsDragging && this.MovingPrice != -1.0) ? this.MovingPrice : this.ActiveOrder.GetPrice());
			return this.TradeOrder.GetInstrument().formatPrice(value, true);
		}
		
		public override bool CheckMinDistanceForStartMoving(int x, int y)
		{
			HitArea area = ((SelectionState)(object)this.Selection).HoverArea;
			if (!Utils.IsTradingLocked() && (area == HitArea.LimitMarker || area == HitArea.LimitType || area == HitArea.LimitPrice) && this.AllowModify)
			{
				// Limit drags start on vertical distance only: StartY 200, y 203 and a minimum of
				// 5 give 3 < 5, so no move yet.
				return Math.Abs(this.MouseState.StartY - y) >= this.MinDistanceForStartMoving;
			}
			return base.CheckMinDistanceForStartMoving(x, y);
		}
		
		/// <summary>
		/// Hands the base the limit quantity box instead of its own.
		/// </summary>
		protected override Rectangle QantityRect
		{
			get
			{
				return this.limitQuantityRect;
			}
		}
		
		protected override void GetToolViewStyle(out SolidBrush backgroundBrush, out Brush foregroundBrush, out Pen connectionLinesPen, out Pen separatorPen, out Image orderImage, out Image closeOrderImage)
		{
			bool hoverOrSelected = this.Selection.Highlight != 0;
			if (!this.isOffscreen)
			{
				base.GetToolViewStyle(out backgroundBrush, out foregroundBrush, out connectionLinesPen, out separatorPen, out orderImage, out closeOrderImage);
				return;
			}
			// Offscreen parts use the outline brushes, linked icons and black text; a drag turns
			// the connection pen gray.
			backgroundBrush = (hoverOrSelected ? VisualTradingTool.SellOutlineBrush : VisualTradingTool.BuyOutlineBrush);
			separatorPen = VisualTradingTool.SellHoverBrush;
			orderImage = VisualTradingTool.LinkepriviTecltIconImage;
			closeOrderImage = VisualTradingTool.CloseLinkedIconImage;
			bool flag = this.TradeOrder.GetOrderSide() == 10000;
			connectionLinesPen = (flag ? this.ToolSettings.SellLimitPen : this.ToolSettings.BuyLimitPen);
			if (this.IsDragging)
			{
				connectionLinesPen = VisualTradingTool.GrayPen;
			}
			foregroundBrush = Brushes.Black;
		}
		
		/// <summary>
		/// Draws an edge-pinned label: icon in the left 20 px, type text in the next 32 px, info
		/// text from 52 px to the right edge, and a 5 px triangle at the middle of the top or
		/// bottom edge pointing toward the offscreen line.
		/// </summary>
		public static void DrawOrderLabel(Graphics gr, bool isTop, bool hoverOrSelected, Rectangle linkRectangle, int orderType, string infoStr)
		{
			Brush brush = hoverOrSelected ? VisualTradingTool.SellOutlineBrush : VisualTradingTool.BuyOutlineBrush;
			DrawingUtils.DrawRoundedButton(gr, brush, null, linkRectangle, null, AdvancedButtonGroupLocation.AllGroup, true, 7);
			gr.DrawImageUnscaledAndClipped(VisualTradingTool.LinkepriviTecltIconImage, new Rectangle(DrawingUtils.GetCenteredLocation(new Rectangle(linkRectangle.Location, new Size(20, linkRectangle.Height)), VisualTradingTool.LinkepriviTecltIconImage.Size), VisualTradingTool.LinkepriviTecltIconImage.Size));
			gr.DrawString(OrderLine.GetOrderTypeText(orderType), VisualTradingTool.ChartSettings, Brushes.Black, new Rectangle(linkRectangle.X + 20, linkRectangle.Y, 32, linkRectangle.Height), TextFormats.Centered);
			gr.DrawString(infoStr, VisualTradingTool.ChartSettings, Brushes.Black, new Rectangle(linkRectangle.X + 52, linkRectangle.Y, linkRectangle.Width - 52, linkRectangle.Height), TextFormats.Centered);
			int num = linkRectangle.X + linkRectangle.Width / 2;
			int num2 = isTop ? (linkRectangle.Top + 1) : linkRectangle.Bottom;
			gr.FillPolygon(brush, new Point[]
			{
				new Point(num - 5, num2),
				new Point(num + 5, num2),
				new Point(num, isTop ? (num2 - 5) : (num2 + 5))
			});
		}
		
		private string LimitPriceText
		{
			get
			{
				// Invalid drags show the localized message instead of a number.
				if (this.IsInvalidPrice)
				{
					return this.invalidPriceText;
				}
				// During a drag the dragged price is shown, otherwise the order's limit, rounded
				// to the point size.
				double y = (double)this.TradeOrder.Instrument.RoundPriceToNearestPointSize(this.IsDragging ? this.limitPrice : ((StopLimitOrder)this.ActiveOrder).GetLimitPrice());
				return this.TradeOrder.GetInstrument().formatPrice(y, true);
			}
		}
		
		public override void Localize()
		{
			base.Localize();
			// Until this runs, the invalid-price text is the value set by the constructor.
			this.invalidPriceText = LocalizationManager.GetString("chart.visualTrading.Invalid price");
		}
	}
	
}
