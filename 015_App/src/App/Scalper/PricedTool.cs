/*
 * A base for order tools tied to a parent order, where the tool's own order in abzz may be null.
 * When it is null, the tool falls back to linkedParent for closing, dragging, its Id, its quantity
 * and ParentOrder. The constructor sets pendingNewPrice to NaN, meaning no price is pending. Draw
 * then hides the tool whenever a pending price fails the subclass's IsValidNewPrice check.
 */
using System;
using System.Drawing;
using App.Scalper.Rendering;
using com.TalnoNor.Trading.cache;
using AccountsPanel;
using Calendar;

namespace App.Scalper
{
  internal abstract class PricedTool : OrderTool
  {
    /// <summary>
    /// Falls back to 0.0 when abzz is null.
    /// </summary>
    public virtual double ValidPrice => this.abzz?.__n28d3e54eac3a40a6eb5beca3 ?? 0.0;

    public override bool AllowSL => false;

    public override bool AllowTP => false;

    public override bool AllowClose
    {
      get
      {
        // abzz is passed even when null; the linkedParent check is used only when abzz is null.
        return OrderService.__nb151dcb0105abfb27c3204c8(this.abzz, false, false, false).__n3a2c61c7a8b7b2facc7d2322 || this.abzz == null && OrderService.__n5f232ba2169e7557d2097fc2(this.linkedParent).__n3a2c61c7a8b7b2facc7d2322;
      }
    }

    public override bool AllowDrag
    {
      get
      {
        return this.alwaysDraggable || this.abzz != null && OrderService.__n5f232ba2169e7557d2097fc2(this.abzz).__n3a2c61c7a8b7b2facc7d2322 || this.abzz == null && OrderService.__n5f232ba2169e7557d2097fc2(this.linkedParent).__n3a2c61c7a8b7b2facc7d2322;
      }
    }

    /// <summary>
    /// With no abzz Id, the Id is built from the parent. For example, parent "123" with
    /// OrderTypeString "TP" gives "123-TP".
    /// </summary>
    public override string Id => ((DataCacheBusinessObject) this.abzz)?.Id ?? ((DataCacheBusinessObject) this.linkedParent).Id + "-" + this.OrderTypeString;

    public override double OrderQty
    {
      get
      {
        Order order = this.abzz ?? this.linkedParent;
        if (order == null)
          return 0.0;
        double orderqty = order.Amount;
        // When the user-setting check returns false, the amount is scaled by the instrument's
        // LotSize. For example, Amount 2 with LotSize 100 gives 200.
        return !AppContext2.AppContext.CurrentUser().__ne4c9b87fb64783130bfcac02().__n19a550423512f3220f3ffab1() ? orderqty * order.__n8b559af4437151add79622bb().LotSize : orderqty;
      }
    }

    protected override Order ParentOrder => base.ParentOrder ?? this.linkedParent;

    protected string FormatOffsetPrice(double offcetTicks, bool isSL)
    {
      // The tick count is turned into a price offset from the parent's price; stop-loss callers
      // get it negated before formatting.
      double spareTicks = (double) this.linkedParent.__n62d729e887ecb3c3c72bf706.CalculateOffset(this.linkedParent.__n28d3e54eac3a40a6eb5beca3, (decimal) offcetTicks, false);
      if (isSL)
        spareTicks *= -1.0;
      return WidgetKit.__n31490f6079cf4c0fbe44e994.__nadcb6ccd5c2f7579c4896b25(this.linkedParent, spareTicks);
    }

    public PricedTool(Order order, Order parent, MouseTradingRenderer traidingRenderer)
      : base(order, traidingRenderer)
    {
      this.pendingNewPrice = double.NaN;
      this.linkedParent = parent;
    }

    public override void Draw(Graphics gr, Rectangle cellRect, DrawContext advParam)
    {
      if (double.IsNaN(this.pendingNewPrice) || this.IsValidNewPrice(this.pendingNewPrice))
        base.Draw(gr, cellRect, advParam);
    }
  }
}
