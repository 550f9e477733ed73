/*
 * Groups several OrderTool children into one row. The row's close, drag, Id and quantity summary
 * are all computed from those children. PricedTool children (such as take-profits) are left out of
 * dragging and of the Id. RemoveTool uses that gap to split them back out of the group. Draw
 * measures the full quantity text first and sets shortenSummary, which ToolInfoText reads during
 * base.Draw.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using App.Scalper.Rendering;
using OrderEntry2;
using AccountsPanel;
using System.Linq;
using System.Text;
using Calendar;
using Localization;
using com.TalnoNor.Trading.util;

namespace App.Scalper
{
  internal class ToolGroup2 : ToolGroupBase<OrderTool>
  {
    public override bool AllowClose
    {
      get
      {
        // Every child's abzz is passed, including nulls.
        return OrderService.__n31b9f0c21f00d64f82370844(this.childTools.Select<OrderTool, Order>((Func<OrderTool, Order>) (x => x.abzz)).ToArray<Order>()).__n3a2c61c7a8b7b2facc7d2322;
      }
    }

    protected override Image Image => VisualToolBase.orderIcon;

    protected override string ToolInfoText => this.BuildQuantityText(this.shortenSummary);

    public ToolGroup2(MouseTradingRenderer traidingRenderer)
      : base(traidingRenderer)
    {
    }

    public override bool ProcessButtonXClick(
      Point location,
      int cellRectWidth,
      VisualTradingController visualTradingController)
    {
      // A single child handles the click entirely, including its own hit test.
      if (this.childTools.Count == 1)
        return this.childTools[0].ProcessButtonXClick(location, cellRectWidth, visualTradingController);
      if ((double) location.X <= (double) (cellRectWidth - 15) || (double) location.X >= (double) cellRectWidth)
        return false;
      List<Order> orders = new List<Order>();
      foreach (OrderTool tool in this.childTools)
      {
        // Children without their own order run their own close path. The rest are collected to be
        // closed together.
        if (tool.abzz != null)
          orders.Add(tool.abzz);
        else
          tool.ProcessButtonXClick(location, cellRectWidth, visualTradingController);
      }
      if (this.AllowClose)
      {
        // Orders are sorted by the primary comparer before the list is sent.
        orders.Sort(ToolHelpers.CreatePrimaryComparer());
        visualTradingController?.VisualTrading((Order) null, ChartOperation.CloseOrdersList, new ChartOperationValues()
        {
          __nd72093379d17d803307551ab = orders
        });
      }
      return true;
    }

    public override void ProcessMoveFinish(VisualTradingController visualTradingController, double newPrice)
    {
      // Children are visited in secondary-comparer order of their orders. Only draggable children
      // that are not PricedTool receive the new price, so attached take-profits stay put.
      List<OrderTool> list = this.childTools.OrderBy<OrderTool, Order>((Func<OrderTool, Order>) (tool => tool.abzz), ToolHelpers.CreateSecondaryComparer()).ToList<OrderTool>();
      for (int index = 0; index < list.Count; ++index)
      {
        if (list[index].AllowDrag && !(list[index] is PricedTool))
          list[index].ProcessMoveFinish(visualTradingController, newPrice);
      }
    }

    public override bool AllowDrag
    {
      get
      {
        // Uses the same filter as ProcessMoveFinish.
        return this.childTools.Any<OrderTool>((Func<OrderTool, bool>) (tool => tool.AllowDrag && !(tool is PricedTool)));
      }
    }

    public override string Id
    {
      get
      {
        StringBuilder stringBuilder = new StringBuilder();
        for (int index = 0; index < this.childTools.Count; ++index)
        {
          if (this.childTools[index].AllowDrag && !(this.childTools[index] is PricedTool))
          {
            // Each Id gets a trailing ';'. For example, children A and B give "A;B;", and no
            // matching children give an empty string.
            stringBuilder.Append(this.childTools[index].Id + ";");
          }
        }
        return stringBuilder.ToString();
      }
    }

    public override VisualToolBase RemoveTool(VisualToolBase toolToRemove)
    {
      // Only a request carrying this group's own Id splits the group; any other request goes to
      // the base.
      if (!(toolToRemove.Id == this.Id))
        return base.RemoveTool(toolToRemove);
      string[] ids = toolToRemove.Id.Split(new char[1]
      {
        ';'
      }, StringSplitOptions.RemoveEmptyEntries);
      VisualToolBase result = null;
      // Equal counts mean every child is in the Id, so nothing is split off and null is returned.
      // For example, with A and B draggable and C a PricedTool, ids has 2 entries against 3
      // children, so C is removed and returned.
      if (ids.Length != this.childTools.Count)
      {
        List<OrderTool> list = this.childTools.Where<OrderTool>((Func<OrderTool, bool>) (inboxTool => !((IEnumerable<string>) ids).Contains<string>(inboxTool.Id))).ToList<OrderTool>();
        for (int index = 0; index < list.Count; ++index)
        {
          this.childTools.Remove(list[index]);
          // Removed tools after the first are merged through AddTool on the first one.
          result = result != null ? result.AddTool((VisualToolBase) list[index]) : (VisualToolBase) list[index];
        }
      }
      return result;
    }

    /// <summary>
    /// Returns null when no child has the Id.
    /// </summary>
    public VisualToolBase FindTool(string id) => this.childTools.FirstOrDefault<OrderTool>((Func<OrderTool, bool>) (tool => tool.Id == id));

    public override VisualToolBase AddTool(VisualToolBase newTool)
    {
      if (newTool is ToolGroup2)
      {
        ToolGroup2 group = newTool as ToolGroup2;
        // Nested groups are flattened, so their children join this group directly.
        for (int index = 0; index < group.childTools.Count; ++index)
          base.AddTool(group.childTools[index]);
        return (VisualToolBase) this;
      }
      return base.AddTool(newTool);
    }

    public override void Draw(Graphics gr, Rectangle cellRect, DrawContext advParam)
    {
      // 30 pixels are reserved when State is non-zero. For example, width 200, icon 20 and a
      // non-zero State leave 150; a text measuring 148 becomes 151 with the padding, so the
      // summary is shortened.
      int available = cellRect.Width - this.IconWidth - (this.State != 0 ? 30 : 0);
      int textWidth = (int) Math.Floor((double) gr.MeasureString(this.BuildQuantityText(false), ToolHelpers.SummaryFont).Width) + 3;
      // Must be set before base.Draw, because ToolInfoText reads it.
      this.shortenSummary = available <= textWidth;
      base.Draw(gr, cellRect, advParam);
    }

    private string BuildQuantityText(bool isAbbreviate)
    {
      // The quantities summed are each child's OrderQty, so lot-size scaling is already applied.
      double amount = this.childTools.Sum<OrderTool>((Func<OrderTool, double>) (x => x.OrderQty));
      string str = ItemBase.gpp(amount, QuickTableComparingType.Quantity);
      return isAbbreviate ? Utils.__naf7c910648279f23ecbc6a42(amount, str, true) : str;
    }
  }
}
