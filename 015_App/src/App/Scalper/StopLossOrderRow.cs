/*
 * Represents a stop loss on a parent order or position as a draggable row. When isLimitOrder is
 * set, the row instead represents the limit leg of a stop-loss-limit. The row's price comes from
 * its own order if present, otherwise from the parent's stop-loss settings. Dragging either
 * creates a stop loss or modifies it, and for trailing stops the dropped price is turned into a
 * distance from the parent's reference price. An extra 15 px button to the left of the close zone
 * toggles trailing. While the row owns an order, a change callback keeps trailing stops aligned
 * with the order's current price.
 */
namespace App.Scalper
{
    using Calendar;
    using Localization;
    using App.Scalper.Rendering;
    using OrderEntry2;
    using com.TalnoNor.Trading.cache;
    using com.TalnoNor.Trading.intf;
    using com.TalnoNor.Trading.util;
    using System;
    using System.Collections.Generic;
    using System.Drawing;

  internal class StopLossOrderRow : PricedTool
  {
    protected override string OrderTypeString
    {
      get
      {
        if (!this.isLimitOrder)
          return "SL";
        return "SLL";
      }
    }

    public override string Id
    {
      get
      {
        if (!this.isLimitOrder || this.order == null)
          return base.Id;
        // The "-SLL" suffix keeps the limit row's id apart from base.Id.
        return base.Id + "-" + this.OrderTypeString;
      }
    }

    public override bool AllowDrag
    {
      get
      {
        if (base.AllowDrag)
          return Utils.IsTradingAllowed(this.parentOrder.Instrument, this.parentOrder.GetAccount());
        return false;
      }
    }

    public override bool AllowSL
    {
      get
      {
        // A stop loss cannot be added to a row whose parent is a position.
        if (this.parentOrder is IPosition)
          return false;
        return Utils.IsTradingAllowed(this.parentOrder.Instrument, this.parentOrder.GetAccount());
      }
    }

    public override bool AllowClose
    {
      get
      {
        // A limit leg can only be closed once its own order exists and is an activated limit. The
        // close button is hidden in the same case (see DrawButton).
        if (this.isLimitOrder && (this.order == null || !this.order.IsActivatedLimit))
          return false;
        return base.AllowClose;
      }
    }

    public override double ValidPrice
    {
      get
      {
        double valuePrice;
        if (this.isLimitOrder)
        {
          valuePrice = this.order?.Price ?? this.parentOrder.GetStopLossLimitPrice();
        }
        else
        {
          var stopOrder = this.order;
          valuePrice = stopOrder == null ?
            this.parentOrder.GetStopLossPrice() :
            stopOrder.Price;
          // For an order of type 10033, the row shows the trigger price instead of the order
          // price.
          bool flag = stopOrder != null && stopOrder.GetOrderType() == 10033;
          if (flag)
            valuePrice = this.order.GetTriggerPrice();
        }
        return valuePrice;
      }
    }

    protected override string ToolInfoText
    {
      get
      {
        if (this.parentOrder != null)
        {
          double num = double.NaN;
          decimal roundedPrice = this.parentOrder.Instrument.RoundPriceToNearestPointSize(this.parentOrder.Price);
          // Ticks are taken from the first source that is available: the in-progress drag price,
          // then the parent's stored stop-loss ticks, then for a limit leg the ticks to the limit
          // order's price or the sum of the stop-loss and limit ticks, then the ticks to
          // ValidPrice. If none is available, 0 is used.
          if (double.IsNaN(num) && !double.IsNaN(this.movePrice))
            num = (double) this.parentOrder.Instrument.CaclulateTicks((double) roundedPrice, (decimal) this.movePrice - roundedPrice, true);
          if (double.IsNaN(num))
          {
            if (!this.isLimitOrder && !double.IsNaN(this.parentOrder.GetStopLossOffset()))
              num = this.parentOrder.GetStopLossTicks();
            else if (this.isLimitOrder && this.parentOrder.HasStopLossLimit)
            {
              if (this.parentOrder.GetStopLossLimitOrder() != null)
                num = (double) this.parentOrder.Instrument.CaclulateTicks((double) roundedPrice, (decimal) this.parentOrder.GetStopLossLimitOrder().Price - roundedPrice, true);
              else
                num = this.parentOrder.GetStopLossTicks() + this.parentOrder.GetStopLossLimitTicks();
            }
          }
          if (double.IsNaN(num) && !double.IsNaN(this.ValidPrice))
            num = (double) this.parentOrder.Instrument.CaclulateTicks((double) roundedPrice, (decimal) this.ValidPrice - roundedPrice, true);
          if (double.IsNaN(num))
            num = 0.0;
          return this.FormatOffsetPrice(num, true);
        }
        return string.Empty;
      }
    }

    private bool IsTrailingStop
    {
      get
      {
        if (this.order != null)
          return this.order.GetOrderType() == 10034;
        // Without its own order, trailing is inferred from the parent's offset mode.
        return this.parentOrder.GetOffsetMode() == IOrderEntryView.OffsetMode.Limit;
      }
    }

    private bool CanTrailStop
    {
      get
      {
        // An inactive limit leg or a missing parent can never trail. Otherwise the order service
        // must allow placing order type 10034 for the parent's account and instrument.
        if (this.isLimitOrder && (this.order == null || !this.order.IsActivatedLimit) || this.parentOrder == null)
          return false;
        return AppContext2.OrderService.CheckPlaceOrder(new List<Account>()
        {
          this.parentOrder.GetAccount()
        }, this.parentOrder.GetInstrument(), 10034, this.parentOrder.ProductType, -1, -1, -1, false, false, false, true, (DataCache2) null, true, false).Allowed;
      }
    }

    public StopLossOrderRow(Calendar.Order order, Calendar.Order parent, MouseTradingRenderer traidingRenderer)
      : base(order, parent, traidingRenderer)
    {
      // The callback is registered only when the row owns an order, and Dispose removes it under
      // the same condition.
      if (this.order != null)
        this.order.AddChangeCallback(new ActionCallback(this.OnOrderChanged));
      this.ThemeChanged();
    }

    private void OnOrderChanged()
    {
      // Only trailing stops follow order changes: any pending move price is cleared and the row
      // snaps to the order price rounded to the instrument's point size.
      if (!this.IsTrailingStop)
        return;
      ToolHelpers.TrySetMovePrice(double.NaN, (VisualToolBase) this);
      double num = (double) this.order.GetInstrument().RoundPriceToNearestPointSize(this.order.Price);
      ToolHelpers.SetPrice(num, (VisualToolBase) this);
    }

    public override void Dispose()
    {
      base.Dispose();
      if (this.order == null)
        return;
      this.order.RemoveChangeCallback(new ActionCallback(this.OnOrderChanged));
    }

    public override void ProcessMoveFinish(VisualTradingController visualTradingController, double newPrice)
    {
      // This runs as OnFinish on both paths. It clears the drag state on this row and on the first
      // linked priced tool.
      ActionCallback melFinishCallack = new ActionCallback(() =>
      {
        this.isMoving = false;
        this.movePrice = double.NaN;
        if (!(this.linkedTools?.Count > 0 && this.linkedTools[0] is PricedTool firstTool))
          return;
        firstTool.movePrice = double.NaN;
      });
      this.isMoving = true;

      // With no order and no stored stop-loss offset, there is no stop loss yet, so the drop
      // creates one at newPrice. On success, the price is handed to the first linked tool as its
      // move price.
      if (this.order == null && double.IsNaN(this.parentOrder.GetStopLossOffset()))
      {
        ActionCallback checkFinishCallback = new ActionCallback(() =>
        {
          if (this.linkedTools != null && this.linkedTools.Count > 0)
            ToolHelpers.ToolActions.SetMovePrice(newPrice, this.linkedTools[0]);
          this.movePrice = double.NaN;
        });
        visualTradingController.VisualTrading(this.parentOrder, ChartOperation.CreateStopLoss, new ChartOperationValues()
        {
          Price = newPrice,
          OnSuccess = checkFinishCallback,
          OnFinish = melFinishCallack
        });
      }
      else
      {
        ActionCallback checkFinishCallback = new ActionCallback(() =>
        {
          if (ToolHelpers.TrySetMovePrice(newPrice, (VisualToolBase) this))
            ToolHelpers.SetPrice(this.ValidPrice, (VisualToolBase) this);
          this.movePrice = double.NaN;
        });
        bool isTp = this.IsTrailingStop;
        double num = newPrice;
        // A trailing stop is sent as a distance from the reference price: the open price for
        // positions, otherwise the parent's price. For side code 10000 the distance is reference
        // minus newPrice, otherwise newPrice minus reference. For example, a reference of 100 with
        // a drop at 98 and side 10000 sends 2, rounded by the instrument.
        if (isTp)
        {
          double num1 = this.parentOrder is IPosition ? this.parentOrder.GetOpenPrice() : this.parentOrder.Price;
          num = this.parentOrder.GetSide() == 10000 ?
              num1 - newPrice
                : newPrice - num1;
          num = this.parentOrder.Instrument?.roundPrice(num) ?? num;
        }

        // A limit leg is modified through its own operation, and a plain stop through
        // ModifyStopLoss.
        visualTradingController.VisualTrading(this.parentOrder, this.isLimitOrder ? ChartOperation.ModifyStopLossLimit : ChartOperation.ModifyStopLoss, new ChartOperationValues()
        {
          Price = num,
          IsTrailing = isTp,
          OnSuccess = checkFinishCallback,
          OnFinish = melFinishCallack
        });
      }
    }

    public override bool ProcessButtonXClick(Point location, int cellRectWidth, VisualTradingController visualTradingController)
    {
      // The close zone is the cell's last 15 px. A click there is consumed even when cancelling is
      // not allowed.
      if (location.X <= cellRectWidth - 15 || location.X >= cellRectWidth)
        return false;
      if (this.AllowClose && visualTradingController != null)
        visualTradingController.VisualTrading(this.parentOrder, ChartOperation.CancelStopLoss, (ChartOperationValues) null);
      return true;
    }

    public override VisualToolBase ProcessAdditionalButtonClick(Point location, Rectangle cellRect, VisualTradingController visualTradingController)
    {
      if (!this.CanTrailStop)
        return (VisualToolBase) null;
      if (visualTradingController == null)
        return (VisualToolBase) null;
      if (!this.GetTrailingButtonRect(cellRect).Contains(location))
        return (VisualToolBase) null;
      ActionCallback successCallback = new ActionCallback(() => this.isMoving = false);
      ActionCallback finishCallback = new ActionCallback(() => this.isMoving = false);
      // The button toggles trailing. Switching it on sends the current stop as a distance from the
      // reference price, worked out the same way as in ProcessMoveFinish, and switching it off
      // sends the absolute price.
      bool isTp = !this.IsTrailingStop;
      double num1 = this.parentOrder is IPosition ? this.parentOrder.GetOpenPrice() : this.parentOrder.Price;
      double valuePrice = this.order?.Price ?? this.parentOrder.GetStopLossPrice();
      double num2 = valuePrice;
      if (isTp)
        num2 = this.parentOrder.GetSide() == 10000 ? num1 - valuePrice : valuePrice - num1;
      double num3 = this.parentOrder.Instrument?.roundPrice(num2) ?? num2;
      visualTradingController.VisualTrading(this.parentOrder, ChartOperation.ModifyStopLoss, new ChartOperationValues()
      {
        Price = num3,
        IsTrailing = isTp,
        OnSuccess = successCallback,
        OnFinish = finishCallback
      });
      this.isMoving = true;
      // Returning the row signals that the click was handled, and null means it was not.
      return (VisualToolBase) this;
    }

    public override bool IsValidNewPrice(double newPrice)
    {
      // Limit legs accept any price.
      if (this.isLimitOrder)
        return true;
      bool flag = false;
      if (this.parentOrder is IPosition)
      {
        // For a position, side code 10000 rejects prices above the open price and the other side
        // rejects prices below it. For example, with an open price of 100 and side 10000, 101 is
        // rejected and 99 accepted. For orders, the rounded price is compared inclusively with the
        // parent's price.
        flag = this.parentOrder.GetSide() == 10000 ? newPrice > this.parentOrder.GetOpenPrice() : newPrice < this.parentOrder.GetOpenPrice();
      }
      else
      {
        double num = this.parentOrder.Price;
        flag = this.parentOrder.GetSide() == 10000 ? (double) this.parentOrder.GetInstrument().RoundPriceToNearestPointSize(newPrice) >= num : (double) this.parentOrder.GetInstrument().RoundPriceToNearestPointSize(newPrice) <= num;
      }
      return !flag;
    }

    private bool ShowTrailingButton
    {
      get
      {
        if (this.CanTrailStop)
          return this.State == ToolButtonState.Created || this.State == ToolButtonState.Hovered;
        return false;
      }
    }

    protected override void DrawAdditionalButton(
      Graphics gr,
      Rectangle cellRect,
      SolidBrush backBrush,
      ref int restWidth)
    {
      // Trailing rows fill the slot with the side-specific trailing brush.
      if (this.IsTrailingStop)
        backBrush = this.parentOrder.GetSide() == 10000 ? this.trailingBuyBrush : this.trailingSellBrush;
      Rectangle r = new Rectangle(cellRect.Left + restWidth - 15, cellRect.Y, 15, cellRect.Height);
      gr.FillRectangle((Brush) backBrush, r);
      if (this.ShowTrailingButton)
      {
        Rectangle rect = this.GetTrailingButtonRect(cellRect);
        gr.FillRectangle((Brush) backBrush, rect);
        gr.DrawImageUnscaledAndClipped((Image) this.trailingImage, rect);
        // The shown button uses 15 px plus a 1 px gap, so restWidth shrinks by 16 for whatever is
        // drawn after it.
        restWidth = restWidth - 15 - 1;
      }
    }

    protected override void DrawButton(
      Graphics gr,
      Rectangle cellRect,
      SolidBrush backBrush,
      ref int restWidth,
      Image buttonImage)
    {
      if (this.isLimitOrder && (this.order == null || !this.order.IsActivatedLimit))
        return;
      // In any state other than Created while the trailing button shows, the close button is drawn
      // one pixel to the right.
      if (this.ShowTrailingButton && this.State != ToolButtonState.Created)
        cellRect = new Rectangle(cellRect.X + 1, cellRect.Y, cellRect.Width, cellRect.Height);
      base.DrawButton(gr, cellRect, backBrush, ref restWidth, buttonImage);
    }

    public override void ThemeChanged()
    {
      base.ThemeChanged();
      this.trailingImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("p_visual_trading.superDomTrStop_14x14.png", false);
      this.trailingBuyBrush = AppContext2.ThemeManager.Current2().ThemePalette.TrailingStopBuyActivatedBrush;
      this.trailingSellBrush = AppContext2.ThemeManager.Current2().ThemePalette.TrailingStopSellActivatedBrush;
    }

    public override bool StillHover(Point location, Rectangle cellRect)
    {
      if (cellRect.Contains(location))
        return true;
      // Hover continues over the trailing button as well as over the cell.
      return this.GetTrailingButtonRect(cellRect).Contains(location);
    }

    private Rectangle GetTrailingButtonRect(Rectangle cellRect)
    {
      // The button is 15 px wide and starts 31 px from the right edge. For a cell spanning 0 to
      // 200, it covers x from 169 to 183, leaving a gap before the close zone that starts at 186.
      return new Rectangle(cellRect.Right - 30 - 1, cellRect.Top, 15, cellRect.Height);
    }
  }
}
