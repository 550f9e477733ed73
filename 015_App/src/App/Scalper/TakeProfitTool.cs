/*
 * A take-profit tool attached to a parent order or position. It validates dragged prices against
 * the parent, shows the current distance in ticks as its info text and draws a close button at the
 * right of its cell. A finished move is sent to the controller either as a protective-order change
 * or as a pending-order change. Callbacks then clear pendingNewPrice on this tool and on the first
 * related PricedTool.
 */
using System.Drawing;
using App.Scalper.Rendering;
using OrderEntry2;
using AccountsPanel;
using com.TalnoNor.Trading.util;
using Calendar;
using Localization;

namespace App.Scalper
{
  internal class TakeProfitTool : PricedTool
  {
    public override bool AllowDrag
    {
      get => base.AllowDrag && Utils.__n27921feed2a99bc459d2bb3f(this.linkedParent.__n62d729e887ecb3c3c72bf706, this.linkedParent.__nc09964f415e8477b2caad9a0());
    }

    public override bool AllowTP
    {
      get
      {
        // No take-profit can be attached to a take-profit tool whose parent is a position.
        if (this.linkedParent is IPosition)
          return false;
        return Utils.__n27921feed2a99bc459d2bb3f(this.linkedParent.__n62d729e887ecb3c3c72bf706, this.linkedParent.__nc09964f415e8477b2caad9a0());
      }
    }

    /// <summary>
    /// Used by PricedTool.Id to suffix the parent Id.
    /// </summary>
    protected override string OrderTypeString => "TP";

    public override double ValidPrice
    {
      // Without its own order, the price comes from the parent.
      get => this.abzz?.__n28d3e54eac3a40a6eb5beca3 ?? this.linkedParent.__nad824054e8b3e26f12db349b();
    }

    protected override string ToolInfoText
    {
      get
      {
        if (this.linkedParent == null)
          return string.Empty;
        // Ticks are measured from the parent's price after rounding it to point size.
        decimal d = this.linkedParent.__n62d729e887ecb3c3c72bf706.RoundPriceToNearestPointSize(this.linkedParent.__n28d3e54eac3a40a6eb5beca3);
        double spareTicks = double.NaN;
        // Sources are tried in order: the pending drag price, then the parent's value, then
        // ValidPrice, then zero. Each later step runs only while the result is still NaN.
        if (double.IsNaN(spareTicks) && !double.IsNaN(this.pendingNewPrice))
          spareTicks = (double) this.linkedParent.__n62d729e887ecb3c3c72bf706.CaclulateTicks((double) d, (decimal) this.pendingNewPrice - d, true);
        if (double.IsNaN(spareTicks) && !double.IsNaN(this.linkedParent.__nf14d30d0e870be57354139ba()))
          spareTicks = this.linkedParent.__nf266b11b64a3de85c464b26c();
        if (double.IsNaN(spareTicks) && !double.IsNaN(this.ValidPrice))
          spareTicks = (double) this.linkedParent.__n62d729e887ecb3c3c72bf706.CaclulateTicks((double) d, (decimal) this.ValidPrice - d, true);
        if (double.IsNaN(spareTicks))
          spareTicks = 0.0;
        // isSL false keeps the offset's sign positive.
        return this.FormatOffsetPrice(spareTicks, false);
      }
    }

    public TakeProfitTool(Order order, Order parent, MouseTradingRenderer traidingRenderer)
      : base(order, parent, traidingRenderer)
    {
      // Applies theme resources as soon as the tool is built.
      this.ThemeChanged();
    }

    public override void ProcessMoveFinish(VisualTradingController visualTradingController, double newPrice)
    {
      // Shared by both branches below. It ends the move state and clears the pending price here
      // and on the first related PricedTool, if there is one.
      ActionCallback resetAction = (ActionCallback) (() =>
      {
        this.isMoving = false;
        this.pendingNewPrice = double.NaN;
        if (this.relatedTools == null || this.relatedTools.Count == 0 || !(this.relatedTools[0] is PricedTool related))
          return;
        related.pendingNewPrice = double.NaN;
      });
      // With no own order and a NaN parent value, the move is sent as a protective-order change.
      // Otherwise it goes as a pending-order change.
      if (this.abzz == null && double.IsNaN(this.linkedParent.__nf14d30d0e870be57354139ba()))
      {
        ActionCallback protectiveAction = (ActionCallback) (() =>
        {
          if (this.relatedTools != null && this.relatedTools.Count > 0)
            ToolHelpers.ToolActions.adhs(newPrice, this.relatedTools[0]);
          this.pendingNewPrice = double.NaN;
        });
        visualTradingController.VisualTrading(this.linkedParent, ChartOperation.ModifyProtectiveOrder, new ChartOperationValues()
        {
          __nf0307bda5ee40940ebda35c5 = newPrice,
          __n6a8fa6f4be72d547ae91eaa6 = protectiveAction,
          __nfee5c4178990111e7bd16aff = resetAction
        });
      }
      else
      {
        ActionCallback onCancelAction = (ActionCallback) (() =>
        {
          // Calls adhr with ValidPrice only when adhs reports true for newPrice.
          if (ToolHelpers.adhs(newPrice, (VisualToolBase) this))
            ToolHelpers.adhr(this.ValidPrice, (VisualToolBase) this);
          this.pendingNewPrice = double.NaN;
        });
        // isMoving stays true until resetAction runs.
        this.isMoving = true;
        visualTradingController.VisualTrading(this.linkedParent, ChartOperation.ModifyPendingOrder, new ChartOperationValues()
        {
          __nf0307bda5ee40940ebda35c5 = newPrice,
          __n6a8fa6f4be72d547ae91eaa6 = onCancelAction,
          __nfee5c4178990111e7bd16aff = resetAction
        });
      }
    }

    public override bool ProcessButtonXClick(
      Point location,
      int cellRectWidth,
      VisualTradingController visualTradingController)
    {
      // The hit zone is strictly between width-15 and width. For width 100, X values 86 to 99 hit,
      // while 85 and 100 return false.
      if ((double) location.X <= (double) (cellRectWidth - 15) || (double) location.X >= (double) cellRectWidth)
        return false;
      if (this.AllowClose && visualTradingController != null)
      {
        visualTradingController.VisualTrading(this.linkedParent, ChartOperation.CancelProtectiveOrder, null);
      }
      // A click inside the zone counts as handled even when closing is not allowed.
      return true;
    }

    public override bool IsValidNewPrice(double newPrice)
    {
      bool flag;
      if (this.linkedParent is IPosition)
      {
        // Positions compare the raw newPrice strictly. With code 10000, prices below the reference
        // are rejected; otherwise prices above it are rejected.
        flag = this.linkedParent.__n4b35ac66e29bc2c151444cfb() == 10000 ? newPrice < this.linkedParent.__n7499500c6d8c817850975788() : newPrice > this.linkedParent.__n7499500c6d8c817850975788();
      }
      else
      {
        double num = this.linkedParent.__n28d3e54eac3a40a6eb5beca3;
        // Orders compare the rounded newPrice inclusively, so a price equal to the parent's value
        // is never valid.
        flag = this.linkedParent.__n4b35ac66e29bc2c151444cfb() == 10000 ? (double) this.linkedParent.__n8b559af4437151add79622bb().RoundPriceToNearestPointSize(newPrice) <= num : (double) this.linkedParent.__n8b559af4437151add79622bb().RoundPriceToNearestPointSize(newPrice) >= num;
      }
      return !flag;
    }

    protected override void DrawAdditionalButton(
      Graphics gr,
      Rectangle cellRect,
      SolidBrush backBrush,
      ref int restWidth)
    {
      // The button takes the rightmost 16 pixels of the remaining width. With restWidth 100 it
      // covers Left+84 to Left+100, leaving restWidth 84.
      Rectangle rect = new Rectangle(cellRect.Left + restWidth - 15 - 1, cellRect.Y, 16, cellRect.Height);
      gr.FillRectangle((Brush) backBrush, rect);
      restWidth = restWidth - 16;
    }
  }
}
