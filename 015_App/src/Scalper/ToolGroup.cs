/*
 * Merges several order tools shown at one level into a single tool and aggregates them. The shown
 * quantity is the sum of member quantities. The id lists only the members that can be dragged and
 * are not pending tools, and exactly those members are moved when the group is dragged. RemoveTool
 * compares against that id to split a dragged group from the members it did not carry, and AddTool
 * flattens merged groups into one. Draw measures the full quantity text first, so ToolInfoText can
 * switch to an abbreviated form when it does not fit.
 */
using Accounts;
using com.TalnoNor.Trading.util;
using Core2;
using Instruments2;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;

namespace Scalper
{
    internal partial class ToolGroup : ToolCollection<OrderTool>
    {
        protected override System.Drawing.Image Image
        {
            get
            {
                return BaseTradingTool.orderImage;
            }
        }

        public override bool AllowClose
        {
            get
            {
                return TradeHistory.TradeAllowance.CheckOrdersCancel(tools.Select((OrderTool x) => x.orderItem).ToArray()).IsBlocked;
            }
        }

        // Set on each draw: the full quantity text does not fit the tool, so the info text is abbreviated.
        private bool isNarrow;

        protected override string ToolInfoText => FormatQuantity(isNarrow);

        public ToolGroup(ScalperRenderers.MouseTradingRenderer traidingRenderer) : base(traidingRenderer)
        {
        }

        public override bool ProcessButtonXClick(Point location, int cellRectWidth, Resources.VisualTradingController visualTradingController)
        {
            // A single member handles its own close click, including its own hit zone.
            if (tools.Count == 1)
            {
                return tools[0].ProcessButtonXClick(location, cellRectWidth, visualTradingController);
            }
            if (location.X > cellRectWidth - 15 && location.X < cellRectWidth)
            {
                // Members with an order go into one batch request. Members without one handle the
                // click themselves.
                List<OrderTypes.PositionBase> list = new List<OrderTypes.PositionBase>();
                foreach (OrderTool tool in tools)
                {
                    if (tool.orderItem != null)
                    {
                        list.Add((OrderTypes.PositionBase)tool.orderItem);
                    }
                    else
                    {
                        tool.ProcessButtonXClick(location, cellRectWidth, visualTradingController);
                    }
                }
                if (AllowClose)
                {
                    list.Sort(renderer.GetPositionComparer());
                    // The batch is sent with no single position, as a ChangeQuantity action over
                    // the list sorted by the renderer's position comparer.
                    visualTradingController?.VisualTrading((OrderTypes.PositionBase)null, ChartStyles.VisualTradingAction.ChangeQuantity, new ChartStyles.TradingContext
                    {
                        Items = list
                    });
                }
                // A click inside the zone is consumed whether or not the batch was sent.
                return true;
            }
            return false;
        }

        public override void ProcessMoveFinish(Resources.VisualTradingController visualTradingController, double newPrice)
        {
            // Members are visited in the renderer's order sequence. Pending tools are skipped, so
            // they stay with their parents rather than following the group.
            List<OrderTool> list = tools.OrderBy((OrderTool tool) => tool.orderItem, renderer.GetOrderComparer()).ToList();
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].AllowDrag && !(list[i] is PendingOrderTool))
                {
                    list[i].ProcessMoveFinish(visualTradingController, newPrice);
                }
            }
        }

        public override bool AllowDrag => tools.Any(delegate (OrderTool tool)
        {
            if (!tool.AllowDrag)
            {
                return false;
            }
            return !(tool is PendingOrderTool);
        });

        public override string Id
        {
            get
            {
                // E.g. draggable orders A and B plus a pending take profit give A;B;.
                StringBuilder stringBuilder = new StringBuilder();
                for (int i = 0; i < tools.Count; i++)
                {
                    if (tools[i].AllowDrag && !(tools[i] is PendingOrderTool))
                    {
                        stringBuilder.Append(tools[i].Id + ";");
                    }
                }
                return stringBuilder.ToString();
            }
        }

        public override BaseTradingTool RemoveTool(BaseTradingTool toolToRemove)
        {
            // The removed tool carries the same id list as this group, so only the listed members
            // leave with it.
            if (toolToRemove.Id == Id)
            {
                string[] ids = toolToRemove.Id.Split(new char[1] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                BaseTradingTool remaining = null;
                // Members missing from the id list, those that are pending or not draggable, are
                // pulled out and chained with AddTool into one tool, which is returned as what
                // stays. When every member is listed, null is returned. Example: members A, which
                // is draggable, and B, which is pending, give the id A;, so B is returned.
                if (ids.Length != tools.Count)
                {
                    List<OrderTool> list = (from inboxTool in tools
                                            where !ids.Contains(inboxTool.Id)
                                            select inboxTool).ToList();
                    foreach (OrderTool item in list)
                    {
                        tools.Remove(item);
                        if (remaining == null)
                        {
                            remaining = item;
                        }
                        else
                        {
                            remaining = remaining.AddTool(item);
                        }
                    }
                }
                return remaining;
            }
            return base.RemoveTool(toolToRemove);
        }

        public BaseTradingTool FindToolById(string id)
        {
            return tools.FirstOrDefault((OrderTool tool) => tool.Id == id);
        }

        public override BaseTradingTool AddTool(BaseTradingTool newTool)
        {
            // A merged group is flattened: its members join this group, and this group is the
            // result.
            if (newTool is ToolGroup)
            {
                ToolGroup obj = newTool as ToolGroup;
                for (int i = 0; i < obj.tools.Count; i++)
                {
                    base.AddTool(obj.tools[i]);
                }
                return this;
            }
            return base.AddTool(newTool);
        }

        public override void Draw(Graphics gr, Rectangle cellRect, DrawOptions advParam)
        {
            // Width left for text after the icon and, outside the Normal state, 30 px more, e.g.
            // cell 120, icon 20, hovered gives 70. A measured text of 68 px plus 3 px padding
            // gives 71, so the text is abbreviated.
            int num = cellRect.Width - IconWidth - ((base.State != ToolState.Normal) ? 30 : 0);
            int num2 = (int)Math.Floor((double)gr.MeasureString(FormatQuantity(false), renderer.TextFont).Width) + 3;
            isNarrow = num <= num2;
            base.Draw(gr, cellRect, advParam);
        }

        private string FormatQuantity(bool isAbbreviate)
        {
            // Each member's OrderQty is already converted to lots or units, so the sum shares one
            // unit.
            double item = tools.Sum((OrderTool x) => x.OrderQty);
            string text = TableItemBase.FormatValue(item, QuickTableComparingType.DontConvertCompare);
            if (!isAbbreviate)
            {
                return text;
            }
            return Utils.truncateNumbers(item, text, true);
        }
    }
}
