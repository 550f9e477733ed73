/*
 * Draws an open position as a tool on the mouse-trading ladder. It shows the open price as its
 * text, a centred position icon, and colours chosen by the position's side. The close button sends
 * a close-position request through the controller, and AddTool decides how the position combines
 * with other tools at the same price.
 */
using System;
using System.Drawing;
using App.Scalper.Rendering;
using com.TalnoNor.Trading.cache;
using Localization;
using OrderEntry2;

namespace App.Scalper
{
    internal partial class PositionTool : OrderToolBase
    {
        public override string Id { get { return position.Id; } }

        protected override string ToolInfoText
        {
            get
            {
                if (position == null)
                {
                    return string.Empty;
                }
                // When the cache uses asset currency, the price is formatted by the asset matching
                // the position currency. If no asset is found, it falls back to two decimals plus
                // the currency code, so 1234.5 becomes "1,234.50 USD" under an en-US culture.
                // Otherwise the instrument's truncating formatter is used.
                double price = OpenPrice;
                if (position.DataCache.UseAssetCurrency)
                {
                    Asset asset = AppContext2.AppContext.CurrentUser().Connection.DCache.FindAssetCached(position.GetCurrency());
                    if (asset != null)
                    {
                        return asset.formatPrice(price);
                    }
                    return string.Concat(string.Format("{0:N2}", price), " ", position.GetCurrency());
                }
                return position.GetInstrument().formatTruncatePrice(price);
            }
        }

        public double OpenPrice
        {
            get
            {
                // This is 0 when there is no position.
                return position?.OpenPrice(true) ?? 0.0;
            }
        }

        protected override int IconWidth
        {
            get
            {
                // This is narrower than the order tool because only an icon is drawn, with no type
                // label.
                return 22;
            }
        }

        public override bool AllowClose
        {
            get
            {
                return OrderService.GetCloseState(position, false, false, true, false).IsAllowed;
            }
        }

        public PositionTool(Calendar.IPosition position, MouseTradingRenderer traidingRenderer)
            : base(traidingRenderer)
        {
            // The position must be set before ThemeChanged, because the brush colours depend on
            // its side.
            this.position = position;
            ThemeChanged();
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            // Side 10000 gets the first colour of each pair and any other side gets the second.
            // These are the same pairs the order tool uses.
            BackBrush = new SolidBrush((position.GetSide() == 10000) ? Color.FromArgb(30, 81, 134) : Color.FromArgb(113, 42, 42));
            HighlightBrush = new SolidBrush((position.GetSide() == 10000) ? Color.FromArgb(49, 135, 223) : Color.FromArgb(190, 70, 70));
        }

        protected override void DrawIcon(Graphics gr, Brush backBrush, Rectangle iconRect)
        {
            gr.FillRectangle(backBrush, iconRect);
            Image icon = VisualToolBase.positionIcon;
            // The icon is centred in the rectangle, so a 16-pixel icon in the 22-pixel area is
            // offset 3 pixels.
            gr.DrawImage(icon, iconRect.X + (iconRect.Width - icon.Width) / 2, iconRect.Y + (iconRect.Height - icon.Height) / 2);
        }

        public override VisualToolBase AddTool(VisualToolBase newTool)
        {
            // An order landing on a position makes a two-part panel with the order added first.
            if (newTool is OrderTool)
            {
                DualToolPanel toolPanel = new DualToolPanel(Renderer);
                toolPanel.AddTool(newTool);
                toolPanel.AddTool(this);
                return toolPanel;
            }
            if (newTool is PositionTool)
            {
                // The same position arriving again replaces this tool. A different position is put
                // into a ToolGroup, unlike orders, which use ToolGroup2.
                if (position.Id == ((PositionTool)newTool).position.Id)
                {
                    return newTool;
                }
                ToolGroup toolGroup = new ToolGroup(Renderer);
                toolGroup.AddTool(newTool);
                toolGroup.AddTool(this);
                return toolGroup;
            }
            return base.AddTool(newTool);
        }

        public override bool ProcessButtonXClick(Point location, int cellRectWidth, VisualTradingController visualTradingController)
        {
            // As with orders, the last 15 pixels act as the close button, and a click there is
            // always reported as handled.
            if (location.X > cellRectWidth - 15 && location.X < cellRectWidth)
            {
                if (AllowClose && visualTradingController != null)
                {
                    visualTradingController.VisualTrading(position, ChartOperation.CLOSE_POSITION, null);
                }
                return true;
            }
            return false;
        }
    }
}
