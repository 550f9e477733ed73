/*
 * Represents a stop-limit order attached to a parent order as a draggable row with its own close
 * button. The row's price comes from its own order, or from the parent when it has none.
 * Permissions for closing and adding a stop loss or take profit are decided by the order service
 * for the parent. Clicks and drags are turned into cancel or modify requests on the parent through
 * the visual trading controller.
 */
namespace App.Scalper
{
    using Calendar;
    using Localization;
    using App.Scalper.Rendering;
    using OrderEntry2;
    using com.TalnoNor.Trading.cache;
    using com.TalnoNor.Trading.controls.trader;
    using com.TalnoNor.Trading.intf;
    using com.TalnoNor.Trading.util;
    using System;
    using System.Drawing;

    internal class StopLimitOrderRow : PricedTool
  {
    protected override string OrderTypeString
    {
      get
      {
        return "STL";
      }
    }

    public override double ValidPrice
    {
      get
      {
        double valuePrice;
        var stopOrder = this.order;
        // Without its own order, the row shows the parent's price.
        valuePrice = stopOrder == null ?
          this.parentOrder.Price :
          stopOrder.Price;

        return valuePrice;
      }
    }

    public override bool AllowClose
    {
      get
      {
        // Cancelling targets the parent order, so permission is checked for the parent.
        return AppContext2.OrderService.CheckCancelOrder(this.parentOrder, false, false, false).Allowed;
      }
    }

    protected override string ToolInfoText
    {
      get
      {
        if (this.parentOrder == null)
          return string.Empty;
        // The text is the formatted quantity followed by the localized time-in-force name.
        string num1 = ((DataCacheBusinessObject) this.parentOrder).DataCache.FormatQuantity(this.parentOrder.Instrument, this.OrderQty, AppContext2.AppContext.CurrentUser().GetSettings().GetQuantityDisplayMode(), this.parentOrder.ProductType);
        string num2 = Localization.Localizer.GetString("property." + Localization.TimeInForceNames.GetName(this.parentOrder.GetTimeInForce()), AppContext2.AppContext.CurrentUser().GetSettings().Language);
        // For time-in-force codes 11003 and 11005, the expiry is appended in the user's time zone.
        // Code 11005, or the FUNCTION_SHOW_TIME_FOR_GTD permission, shows both date and time.
        // Otherwise only the short date is shown.
        if (this.parentOrder.GetTimeInForce() == 11003 || this.parentOrder.GetTimeInForce() == 11005)
        {
          DateTime dateTime = AppContext2.AppContext.CurrentUser().GetSettings().ToUserTime(this.parentOrder.GetExpireDate(), ((DataCacheBusinessObject) this.parentOrder).DataCache);
          string str = !AppContext2.AppContext.CurrentUser().Permissions.IsEnabled("FUNCTION_SHOW_TIME_FOR_GTD") && this.parentOrder.GetTimeInForce() != 11005 ? dateTime.ToShortDateString() : dateTime.ToString("dd.MM.yyyy HH:mm");
          num2 = num2 + " (" + str + ")";
        }
        return num1 + " " + num2;
      }
    }

    public override bool AllowSL
    {
      get
      {
        return AppContext2.OrderService.CheckAddStopLoss(this.parentOrder).Allowed;
      }
    }

    public override bool AllowTP
    {
      get
      {
        return AppContext2.OrderService.CheckAddTakeProfit(this.parentOrder).Allowed;
      }
    }

    protected override Calendar.Order ParentOrder
    {
      get
      {
        return this.parentOrder;
      }
    }

    public void SetParentOrder(Calendar.Order order)
    {
      this.parentOrder = order;
    }

    public StopLimitOrderRow(Calendar.Order order, Calendar.Order parent, MouseTradingRenderer traidingRenderer)
      : base(order, parent, traidingRenderer)
    {
      this.ThemeChanged();
    }

    public override bool ProcessButtonXClick(Point location, int cellRectWidth, VisualTradingController visualTradingController)
    {
      // Only the last 15 px of the cell is the close hot zone. For a width of 100, x from 86 to 99
      // counts. Inside the zone the click is consumed even when cancelling is not allowed.
      if (location.X <= cellRectWidth - 15 || location.X >= cellRectWidth)
        return false;
      if (this.AllowClose && visualTradingController != null)
        visualTradingController.VisualTrading(this.parentOrder, ChartOperation.CancelOrder, (ChartOperationValues) null);
      return true;
    }

    public override void ProcessMoveFinish(VisualTradingController visualTradingController, double newPrice)
    {
      // On success, the pending move price is committed and the row is snapped to the parent's
      // resulting price. The linked tools are then refreshed.
      ActionCallback melFinishCallack = new ActionCallback(() =>
      {
        if (ToolHelpers.TrySetMovePrice(newPrice, (VisualToolBase) this))
          ToolHelpers.SetPrice(this.parentOrder.Price, (VisualToolBase) this);
        OrderTool.RefreshTools(this.linkedTools);
      });
      ActionCallback mefFinishCallback = new ActionCallback(() => this.isMoving = false);
      // isMoving is set before the request and cleared in OnFinish, whatever the outcome.
      this.isMoving = true;

        visualTradingController.VisualTrading(this.parentOrder, ChartOperation.ModifyStopLimit, new ChartOperationValues()
      {
        Price = newPrice,
        OnSuccess = melFinishCallack,
        OnFinish = mefFinishCallback
      });
    }
  }
}
