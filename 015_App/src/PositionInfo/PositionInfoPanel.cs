/*
 * Shows a row of position statistics for one trading position. Each cell is a PositionInfoItem,
 * and all cells read from one shared PositionInfoCalculator. Setting CurrentPosition chooses which
 * cell of each pair is visible from the position type. Menu actions and clicks on the P/L cells
 * can switch pairs later. Paint lays out the visible cells before drawing them, and
 * GetFormattedTexts recalculates before collecting text from the visible cells. Colors are read
 * out through Properties from the first item and written back through callBack, which forwards to
 * every item and then applies the four shared color pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.element;
using Core2;
using Resources;

using PositionInfoControl = com.TalnoNor.Trading.controls.element.PositionInfoControl;
namespace PositionInfo
{
    public partial class PositionInfoPanel : IControlLogic, IPropertyProvider, ILocalizable
    {
        /// <summary>
        /// Passed alongside the position to settings.Calculate in RefreshSettings.
        /// </summary>
        private object extraSettings;
        private Trading.Orders.IInstrument position;
        private List<PositionInfoItem> items;
        /// <summary>
        /// One calculator shared by all six items, so a single Calculate call in RefreshSettings
        /// updates the values that every item reads.
        /// </summary>
        private PositionInfoCalculator settings;
        /// <summary>
        /// Panel area that LayoutItems divides among the visible items and Paint fills with
        /// gridBrush.
        /// </summary>
        private Rectangle bounds;
        /// <summary>
        /// Recreated on every ThemeChanged, which disposes the previous brush first.
        /// </summary>
        private SolidBrush gridBrush;
        /// <summary>
        /// When false, ToggleTicksCurrency does nothing and callBack forces the currency P/L cell
        /// visible over the ticks cell.
        /// </summary>
        private bool plByCurrencyOnly;

        public Trading.Orders.IInstrument CurrentPosition
        {
            get
            {
                return position;
            }
            set
            {
                position = value;
                // Netting, Exchange and Fifo positions show average open price and net quantity;
                // Hedging shows break-even and long/short quantity. A null position or any other
                // type leaves the current visibility unchanged.
                if (position != null)
                {
                    if (position.TradingPositionType == TradingPositionType.Netting
                        || position.TradingPositionType == TradingPositionType.Exchange
                        || position.TradingPositionType == TradingPositionType.Fifo)
                    {
                        ShowAverageOpenPrice();
                        ShowNetQty();
                    }
                }
                if (position != null && position.TradingPositionType == TradingPositionType.Hedging)
                {
                    ShowBreakEven();
                    ShowLongShortQty();
                }
            }
        }
        
        public PositionInfoPanel(SessionSettings sessionSettings = null)
        {
            plByCurrencyOnly = true;
            settings = new PositionInfoCalculator(sessionSettings);
            // Six items forming three pairs (average open price/break-even, net/long-short
            // quantity, P/L by currency/ticks); the Show methods keep one cell of each pair
            // visible.
            items = new List<PositionInfoItem>
            {
                new PositionInfoItem(PositionInfoControl.PositionInfoTypeEnum.AverageOpenPrice, settings, 0, true),
                new PositionInfoItem(PositionInfoControl.PositionInfoTypeEnum.BreakEven, settings, 1, false),
                new PositionInfoItem(PositionInfoControl.PositionInfoTypeEnum.NetQTY, settings, 2, true),
                new PositionInfoItem(PositionInfoControl.PositionInfoTypeEnum.LongShortQty, settings, 3, false),
                new PositionInfoItem(PositionInfoControl.PositionInfoTypeEnum.PLByCurrency, settings, 4, true),
                new PositionInfoItem(PositionInfoControl.PositionInfoTypeEnum.PLByTicks, settings, 5, false)
            };
            // Sorting by Order fixes the left-to-right layout order and the order in which items
            // are visited by hit tests, menus and texts.
            items.Sort((a, b) => a.Order.CompareTo(b.Order));
            // Overrides the initial true: the value is true if either the ticks label or the
            // points label is not hidden. For example, if both are hidden it becomes false and
            // clicking the P/L cells no longer toggles them.
            plByCurrencyOnly = !Localizer.IsHidden("panel.positions.PL_ticks.ticks") || !Localizer.IsHidden("panel.positions.PL_ticks.points");
            // Creates gridBrush and loads item resources, so Paint has a brush from the start.
            ThemeChanged();
        }
       
        public void Paint(Graphics gr)
        {
            // Layout runs on every paint, so a visibility change takes effect on the next repaint
            // without a separate layout call.
            LayoutItems();
            gr.FillRectangle(gridBrush, bounds);
            foreach (PositionInfoItem item in items.Where(x => x.Visible).ToList())
            {
                item.Draw(gr);
            }
        }

        
        /// <summary>
        /// A click inside either P/L cell flips both visibility flags. With exactly one of them
        /// visible they swap; if both share the same state they stay in step.
        /// </summary>
        public void ToggleTicksCurrency(MouseEventArgs e)
        {
            if (!plByCurrencyOnly)
            {
                return;
            }
            PositionInfoItem ticksItem = items.First(x => x.InfoType == PositionInfoControl.PositionInfoTypeEnum.PLByTicks);
            PositionInfoItem currencyItem = items.First(x => x.InfoType == PositionInfoControl.PositionInfoTypeEnum.PLByCurrency);
            if (ticksItem.bounds.Contains(e.Location) || currencyItem.bounds.Contains(e.Location))
            {
                ticksItem.Visible = !ticksItem.Visible;
                currencyItem.Visible = !currencyItem.Visible;
            }
        }

        /// <summary>
        /// Updates every item's hover flag. If several items are hit, the last one in list order is
        /// returned; None is returned when nothing is hit.
        /// </summary>
        public PositionInfoControl.PositionInfoTypeEnum HitTestItem(MouseEventArgs e)
        {
            PositionInfoControl.PositionInfoTypeEnum hitElemType = PositionInfoControl.PositionInfoTypeEnum.None;
            foreach (PositionInfoItem item in items)
            {
                if (item.HitTestPnL(e))
                {
                    item.isHovered = true;
                    hitElemType = item.InfoType;
                }
                else
                {
                    item.isHovered = false;
                }
            }
            return hitElemType;
        }

        /// <summary>
        /// Clears all hover flags that HitTestItem may have set.
        /// </summary>
        public void ResetHover(EventArgs e)
        {
            foreach (PositionInfoItem item in items)
            {
                item.isHovered = false;
            }
        }

        private void LayoutItems()
        {
            List<PositionInfoItem> visibleItems = items.Where(x => x.Visible).ToList();
            // With nothing visible, the old item bounds are kept, and the division below is never
            // reached with a zero count.
            if (visibleItems.Count == 0)
            {
                return;
            }
            // Splits the width evenly with 3-pixel gaps. For example, a width of 300 with 3
            // visible items gives (300 - 6) / 3 = 98, placing items at X, X+101 and X+202. Any
            // remainder from integer division stays on the right, and each item is inset 2 pixels
            // at the top and bottom.
            int width = (bounds.Width - 3 * (visibleItems.Count - 1)) / visibleItems.Count;
            int height = bounds.Height - 4;
            int top = bounds.Y + 2;
            int left = bounds.X;
            foreach (PositionInfoItem item in visibleItems)
            {
                item.bounds = new Rectangle(left, top, width, height);
                left += width + 3;
            }
        }

        public void RefreshSettings()
        {
            // Recomputes the shared calculator from the current position; GetFormattedTexts calls
            // this before building any text.
            settings.Calculate(CurrentPosition, extraSettings);
        }

        /// <summary>
        /// Returns the first non-null menu found in list order and wires OnMenuItemClick to each of
        /// its entries. The cast requires every entry to be a ToolStripMenuItem.
        /// </summary>
        public ContextMenuStrip GetContextMenu(MouseEventArgs e)
        {
            ContextMenuStrip ctxMenu = null;
            foreach (PositionInfoItem item in items)
            {
                ctxMenu = item.GetContextMenu(e);
                if (ctxMenu != null)
                {
                    foreach (object menuItem in ctxMenu.Items)
                    {
                        ((ToolStripMenuItem)menuItem).Click += OnMenuItemClick;
                    }
                    return ctxMenu;
                }
            }
            return null;
        }
       
        /// <summary>
        /// Called when there is a change of theme in the TT defined colors.
        /// </summary>
        public void ThemeChanged()
        {
            // Disposes the previous brush before it is replaced; the null-conditional handles the
            // first call from the constructor.
            gridBrush?.Dispose();
            gridBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.Scalper_Info_GridColor);
            foreach (PositionInfoItem item in items)
            {
                item.LoadResources();
            }
        }

        /// <summary>
        /// Hides average open price and shows break-even; used for hedging positions and the
        /// ShowBreakEven menu action.
        /// </summary>
        private void ShowBreakEven()
        {
            PositionInfoItem averageOpenPrice = items.First(x => x.InfoType == PositionInfoControl.PositionInfoTypeEnum.AverageOpenPrice);
            PositionInfoItem breakEven = items.First(x => x.InfoType == PositionInfoControl.PositionInfoTypeEnum.BreakEven);
            if (averageOpenPrice != null)
            {
                averageOpenPrice.Visible = false;
            }
            if (breakEven != null)
            {
                breakEven.Visible = true;
            }
        }

        /// <summary>
        /// Shows average open price and hides break-even, the reverse of ShowBreakEven.
        /// </summary>
        private void ShowAverageOpenPrice()
        {
            PositionInfoItem breakEven = items.First(x => x.InfoType == PositionInfoControl.PositionInfoTypeEnum.BreakEven);
            PositionInfoItem averageOpenPrice = items.First(x => x.InfoType == PositionInfoControl.PositionInfoTypeEnum.AverageOpenPrice);
            if (breakEven != null)
            {
                breakEven.Visible = false;
            }
            if (averageOpenPrice != null)
            {
                averageOpenPrice.Visible = true;
            }
        }

        /// <summary>
        /// Shows net quantity and hides long/short quantity.
        /// </summary>
        private void ShowNetQty()
        {
            PositionInfoItem longShortQty = items.First(x => x.InfoType == PositionInfoControl.PositionInfoTypeEnum.LongShortQty);
            PositionInfoItem netQty = items.First(x => x.InfoType == PositionInfoControl.PositionInfoTypeEnum.NetQTY);
            if (longShortQty != null)
            {
                longShortQty.Visible = false;
            }
            if (netQty != null)
            {
                netQty.Visible = true;
            }
        }

        /// <summary>
        /// Shows long/short quantity and hides net quantity; used for hedging positions.
        /// </summary>
        private void ShowLongShortQty()
        {
            PositionInfoItem netQty = items.First(x => x.InfoType == PositionInfoControl.PositionInfoTypeEnum.NetQTY);
            PositionInfoItem longShortQty = items.First(x => x.InfoType == PositionInfoControl.PositionInfoTypeEnum.LongShortQty);
            if (netQty != null)
            {
                netQty.Visible = false;
            }
            if (longShortQty != null)
            {
                longShortQty.Visible = true;
            }
        }

        /// <summary>
        /// Shows P/L in currency and hides P/L in ticks; this setting lasts until the next toggle
        /// or menu action.
        /// </summary>
        public void ShowPlByCurrency()
        {
            PositionInfoItem ticksItem = items.First(x => x.InfoType == PositionInfoControl.PositionInfoTypeEnum.PLByTicks);
            PositionInfoItem currencyItem = items.First(x => x.InfoType == PositionInfoControl.PositionInfoTypeEnum.PLByCurrency);
            if (ticksItem != null)
            {
                ticksItem.Visible = false;
            }
            if (currencyItem != null)
            {
                currencyItem.Visible = true;
            }
        }

        /// <summary>
        /// Shows P/L in ticks and hides P/L in currency.
        /// </summary>
        public void ShowPlByTicks()
        {
            PositionInfoItem currencyItem = items.First(x => x.InfoType == PositionInfoControl.PositionInfoTypeEnum.PLByCurrency);
            PositionInfoItem ticksItem = items.First(x => x.InfoType == PositionInfoControl.PositionInfoTypeEnum.PLByTicks);
            if (currencyItem != null)
            {
                currencyItem.Visible = false;
            }
            if (ticksItem != null)
            {
                ticksItem.Visible = true;
            }
        }

        public void OnMenuItemClick(object sender, EventArgs e)
        {
            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            if (sender == null)
            {
                return;
            }
            // The Tag must hold a boxed MenuAction for this unboxing cast to succeed; any value
            // not listed below does nothing.
            switch ((MenuAction)menuItem.Tag)
            {
                case MenuAction.ShowAverageOpenPrice:
                    ShowAverageOpenPrice();
                    break;
                case MenuAction.ShowBreakEven:
                    ShowBreakEven();
                    break;
                case MenuAction.ShowNetQty:
                    ShowNetQty();
                    break;
                case MenuAction.ShowLongShortQty:
                    ShowLongShortQty();
                    break;
                case MenuAction.ShowPlByCurrency:
                    ShowPlByCurrency();
                    break;
                case MenuAction.ShowPlByTicks:
                    ShowPlByTicks();
                    break;
            }
        }

        private void ApplyColors(Dictionary<string, ColorPair> colors)
        {
            // Keys missing from the dictionary leave those colors unchanged on every item.
            // FirstColor maps to the text color and SecondColor to the back color.
            if (colors != null && colors.Count > 0)
            {
                ColorPair buyColors = colors.ContainsKey("property.BuyColor") ? colors["property.BuyColor"] : null;
                ColorPair sellColors = colors.ContainsKey("property.SellColor") ? colors["property.SellColor"] : null;
                ColorPair profitColors = colors.ContainsKey("property.ProfitColor") ? colors["property.ProfitColor"] : null;
                ColorPair lossColors = colors.ContainsKey("property.LossColor") ? colors["property.LossColor"] : null;
                foreach (PositionInfoItem item in items)
                {
                    if (buyColors != null)
                    {
                        item.BuyTextColor = buyColors.FirstColor;
                        item.BuyBackColor = buyColors.SecondColor;
                    }
                    if (sellColors != null)
                    {
                        item.SellTextColor = sellColors.FirstColor;
                        item.SellBackColor = sellColors.SecondColor;
                    }
                    if (profitColors != null)
                    {
                        item.ProfitTextColor = profitColors.FirstColor;
                        item.ProfitBackColor = profitColors.SecondColor;
                    }
                    if (lossColors != null)
                    {
                        item.LossTextColor = lossColors.FirstColor;
                        item.LossBackColor = lossColors.SecondColor;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the localization engine to set the correct localization string for each widget
        /// </summary>
        public void Localize()
        {
            // Each item localizes its own texts.
            if (items != null && items.Count > 0)
            {
                foreach (PositionInfoItem item in items)
                {
                    item.Localize();
                }
            }
        }

        
        #region Properties

        public ArrayList Properties
        {
            get
            {
                // With no items there are no colors to report, so null is returned instead of an
                // empty list.
                PositionInfoItem firstItem = items.Count > 0 ? items[0] : null;
                if (firstItem == null)
                {
                    return null;
                }
                ArrayList properties = new ArrayList();
                PropertyItem property;
                // The four shared color pairs are read from the first item only. ApplyColors sets
                // them identically on all items, so the first item stands for every item.
                // SortIndex 0 to 3 orders them.
                ColorPair colors = new ColorPair(firstItem.BuyTextColor, firstItem.BuyBackColor);
                property = new PropertyItem("property.BuyColor", colors, 183, "property.colors_param");
                property.SortIndex = 0;
                properties.Add(property);
                colors = new ColorPair(firstItem.SellTextColor, firstItem.SellBackColor);
                property = new PropertyItem("property.SellColor", colors, 183, "property.colors_param");
                property.SortIndex = 1;
                properties.Add(property);
                colors = new ColorPair(firstItem.ProfitTextColor, firstItem.ProfitBackColor);
                property = new PropertyItem("property.ProfitColor", colors, 183, "property.colors_param");
                property.SortIndex = 2;
                properties.Add(property);
                colors = new ColorPair(firstItem.LossTextColor, firstItem.LossBackColor);
                property = new PropertyItem("property.LossColor", colors, 183, "property.colors_param");
                property.SortIndex = 3;
                properties.Add(property);
                // Each item's own properties are appended after the four shared pairs.
                foreach (PositionInfoItem item in items)
                {
                    properties.AddRange(item.Properties);
                }

                return properties;
            }
        }

        public void callBack(ArrayList properties)
        {
            // Only entries whose value is a ColorPair are collected; any other value leaves that
            // color unchanged.
            Dictionary<string, ColorPair> colors = new Dictionary<string, ColorPair>();
            PropertyItem property = PropertyItem.Find(properties, "property.BuyColor");
            if (property != null && property.Value is ColorPair)
            {
                colors.Add(property.Name, property.Value as ColorPair);
            }
            property = PropertyItem.Find(properties, "property.SellColor");
            if (property != null && property.Value is ColorPair)
            {
                colors.Add(property.Name, property.Value as ColorPair);
            }
            property = PropertyItem.Find(properties, "property.ProfitColor");
            if (property != null && property.Value is ColorPair)
            {
                colors.Add(property.Name, property.Value as ColorPair);
            }
            property = PropertyItem.Find(properties, "property.LossColor");
            if (property != null && property.Value is ColorPair)
            {
                colors.Add(property.Name, property.Value as ColorPair);
            }
            // Items process the properties first. ApplyColors runs afterwards, so the four shared
            // pairs take precedence over any colors an item sets from the same list.
            foreach (PositionInfoItem item in items)
            {
                item.callBack(properties);
                // When plByCurrencyOnly is false, the currency P/L cell is forced visible and the
                // ticks cell hidden after each item's callBack, whatever visibility the properties
                // restored.
                if (!plByCurrencyOnly)
                {
                    if (item.InfoType == PositionInfoControl.PositionInfoTypeEnum.PLByTicks)
                    {
                        item.Visible = false;
                    }
                    else if (item.InfoType == PositionInfoControl.PositionInfoTypeEnum.PLByCurrency)
                    {
                        item.Visible = true;
                    }
                }
            }
            ApplyColors(colors);
        }

        #endregion

        /// <summary>
        /// Keys are the enum names of the visible items, for example "NetQTY"; hidden items are
        /// left out. Values are recalculated first, so the texts match the current position.
        /// </summary>
        public Dictionary<string, PositionInfoControl.FormattedPositionText> GetFormattedTexts()
        {
            Dictionary<string, PositionInfoControl.FormattedPositionText> texts = new Dictionary<string, PositionInfoControl.FormattedPositionText>();
            RefreshSettings();
            foreach (PositionInfoItem item in items)
            {
                if (item.Visible)
                {
                    PositionInfoControl.FormattedPositionText text = item.BuildText();
                    texts[item.InfoType.ToString()] = text;
                }
            }
            return texts;
        }
    }
}
