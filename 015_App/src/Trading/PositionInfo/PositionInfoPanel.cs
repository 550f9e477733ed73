/*
 * Draws a horizontal strip of six position-information items: average open price, break-even, net
 * quantity, long/short quantity, and P/L by currency or by ticks. Only one item of each pair is
 * visible at a time. Which one shows is switched by the position type, by clicking, or by
 * context-menu choices. Each paint lays out only the visible items across the panel bounds before
 * drawing them. All items share one state object, which UpdateData refreshes. Colour settings are
 * exposed once for the whole panel and pushed down to every item when the property dialog calls
 * back.
 */
#pragma warning disable
using System.Drawing;
using System.Linq;
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using System.Windows.Forms;
using System;
using System.Collections;

namespace Trading.PositionInfo
{
    public partial class PositionInfoPanel : Localization.IPanelElement, IThemeable, Localization.IDynPropertyHolder
    {
        /// <summary>
        /// Setting a position picks which item of the price and quantity pairs is visible. Long,
        /// Neutral and Short show average open price and net quantity, while Fixed shows break-even
        /// and long/short quantity. A null position or any other type leaves visibility unchanged,
        /// though the new value is still stored for UpdateData.
        /// </summary>
        public Calendar.Instrument2 CurrentPosition
        {
            get { return _position; }
            set
            {
                _position = value;
                if (_position != null)
                {
                    if (_position.TradingPositionType == TradingPositionType.Long || _position.TradingPositionType == TradingPositionType.Neutral || _position.TradingPositionType == TradingPositionType.Short)
                    {
                        ShowAverageOpenPrice();
                        ShowNetQty();
                    }
                }
                if (_position != null)
                {
                    if (_position.TradingPositionType == TradingPositionType.Fixed)
                    {
                        ShowBreakEven();
                        ShowLongShortQty();
                    }
                }
            }
        }
        /// <summary>
        /// Builds all six items up front, so the First lookups elsewhere always find their type.
        /// Each item gets the same state instance, so a single UpdateData call refreshes data for
        /// every item.
        /// </summary>
        public PositionInfoPanel(AppContext2.SessionSettings sessionSettings = null)
        {
            _plToggleEnabled = true;
            _state = new PositionInfoState(sessionSettings);
            // Within each pair, the first item is created with true as its last argument and its
            // partner with false.
            _items = new List<PositionInfoItem> {
                new PositionInfoItem(com.TalnoNor.Trading.controls.element.PositionInfoControl.PositionInfoTypeEnum.AverageOpenPrice, _state, 0, true),
                new PositionInfoItem(com.TalnoNor.Trading.controls.element.PositionInfoControl.PositionInfoTypeEnum.BreakEven, _state, 1, false),
                new PositionInfoItem(com.TalnoNor.Trading.controls.element.PositionInfoControl.PositionInfoTypeEnum.NetQTY, _state, 2, true),
                new PositionInfoItem(com.TalnoNor.Trading.controls.element.PositionInfoControl.PositionInfoTypeEnum.LongShortQty, _state, 3, false),
                new PositionInfoItem(com.TalnoNor.Trading.controls.element.PositionInfoControl.PositionInfoTypeEnum.PLByCurrency, _state, 4, true),
                new PositionInfoItem(com.TalnoNor.Trading.controls.element.PositionInfoControl.PositionInfoTypeEnum.PLByTicks, _state, 5, false),
            };
            // List order is the left-to-right order used by LayoutItems and the drawing order in
            // Paint, so the sort fixes where each item appears.
            _items.Sort((a, b) => a.SortOrder.CompareTo(b.SortOrder));
            // This overrides the true set above. The P/L toggle stays enabled unless the localizer
            // reports both the ticks and the points keys as present. When both are present, clicks
            // do not toggle, and callBack pins the currency item as visible.
            _plToggleEnabled = !Localization.Localizer.Present("panel.positions.PL_ticks.ticks") || !Localization.Localizer.Present("panel.positions.PL_ticks.points");
            // Creates the background brush that Paint relies on, so it must run before the first
            // Paint.
            ThemeChanged();
        }
        public void Paint(Graphics gr)
        {
            // Layout runs on every paint, so visibility changes made by clicks or menu actions
            // take effect on the next repaint without a separate layout call.
            LayoutItems();
            gr.FillRectangle(_backgroundBrush, _bounds);
            foreach (var w in _items.Where(x => x.Visible).ToList())
            {
                w.Paint(gr);
            }
        }
        /// <summary>
        /// Clicking either P/L item flips the visibility of both. When exactly one of them is
        /// visible, this swaps currency and ticks in place.
        /// </summary>
        public void ToggleByClick(MouseEventArgs e)
        {
            if (!_plToggleEnabled)
            {
                return;
            }
            var plByTicks = _items.First(x => x.Type == com.TalnoNor.Trading.controls.element.PositionInfoControl.PositionInfoTypeEnum.PLByTicks);
            var plByCurrency = _items.First(x => x.Type == com.TalnoNor.Trading.controls.element.PositionInfoControl.PositionInfoTypeEnum.PLByCurrency);
            if (plByTicks.Bounds.Contains(e.Location) || plByCurrency.Bounds.Contains(e.Location))
            {
                plByTicks.Visible = !plByTicks.Visible;
                plByCurrency.Visible = !plByCurrency.Visible;
            }
        }
        /// <summary>
        /// Every item's Hovered flag is refreshed, not just the one under the cursor, so a
        /// previously hovered item is cleared. If several items hit-test true, the type of the last
        /// one in list order is returned. None is returned when nothing is hit.
        /// </summary>
        public com.TalnoNor.Trading.controls.element.PositionInfoControl.PositionInfoTypeEnum GetHoveredType(MouseEventArgs e)
        {
            var type = com.TalnoNor.Trading.controls.element.PositionInfoControl.PositionInfoTypeEnum.None;
            foreach (var c in _items)
            {
                if (c.HitTest(e))
                {
                    c.Hovered = true;
                    type = c.Type;
                    continue;
                }
                c.Hovered = false;
            }
            return type;
        }
        /// <summary>
        /// The event argument is not used; this only resets every item's hover flag.
        /// </summary>
        public void ClearHover(EventArgs e)
        {
            foreach (var c in _items)
            {
                c.Hovered = false;
            }
        }
        /// <summary>
        /// Splits the panel width evenly among the visible items with a 3-pixel gap between them.
        /// Each item is inset 2 pixels from the top and bottom. Integer division drops any
        /// remainder. For example, a width of 300 with three visible items gives (300 - 6) / 3 = 98
        /// per item, placed at X, X + 101 and X + 202.
        /// </summary>
        private void LayoutItems()
        {
            var visibleControls = _items.Where(x => x.Visible).ToList();
            // Returning early when nothing is visible avoids dividing by zero. Hidden items keep
            // whatever bounds they last had.
            if (visibleControls.Count == 0)
            {
                return;
            }
            var width = (_bounds.Width - 3 * (visibleControls.Count - 1)) / visibleControls.Count;
            var height = _bounds.Height - 4;
            var y = _bounds.Y + 2;
            var x = _bounds.X;
            foreach (var c in visibleControls)
            {
                c.Bounds = new Rectangle(x, y, width, height);
                x += width + 3;
            }
        }
        public void UpdateData()
        {
            // Hands the current position and data source to the shared state, which all items read
            // when they paint.
            _state.Update(CurrentPosition, _dataSource);
        }
        /// <summary>
        /// Returns the first non-null menu offered by an item, in list order. Each of its entries
        /// is wired to OnMenuItemClick, so choosing an entry switches items through the Show and
        /// Set methods below.
        /// </summary>
        public ContextMenuStrip GetContextMenu(MouseEventArgs e)
        {
            ContextMenuStrip contextMenuStrip = null;
            foreach (var c in _items)
            {
                contextMenuStrip = c.GetContextMenu(e);
                if (contextMenuStrip != null)
                {
                    foreach (var item in contextMenuStrip.Items)
                    {
                        (item as ToolStripMenuItem).Click += new EventHandler(OnMenuItemClick);
                    }
                    return contextMenuStrip;
                }
            }
            return null;
        }
        public void ThemeChanged()
        {
            // The old brush is disposed before it is replaced, so repeated theme changes do not
            // leak GDI brushes. The null check covers the first call from the constructor.
            _backgroundBrush?.Dispose();
            _backgroundBrush = new SolidBrush(AppContext2.ThemeManager.Current2().ThemePalette.Scalper_Info_GridColor);
            foreach (var c in _items)
            {
                c.ApplyTheme();
            }
        }
        /// <summary>
        /// Hides the average open price item and shows the break-even item. The pair's other
        /// direction is handled by ShowAverageOpenPrice.
        /// </summary>
        private void ShowBreakEven()
        {
            var break_even = _items.First(x => x.Type == com.TalnoNor.Trading.controls.element.PositionInfoControl.PositionInfoTypeEnum.AverageOpenPrice);
            var average = _items.First(x => x.Type == com.TalnoNor.Trading.controls.element.PositionInfoControl.PositionInfoTypeEnum.BreakEven);
            if (break_even != null)
            {
                break_even.Visible = false;
            }
            if (average != null)
            {
                average.Visible = true;
            }
        }
        private void ShowAverageOpenPrice()
        {
            var break_even = _items.First(x => x.Type == com.TalnoNor.Trading.controls.element.PositionInfoControl.PositionInfoTypeEnum.BreakEven);
            var average = _items.First(x => x.Type == com.TalnoNor.Trading.controls.element.PositionInfoControl.PositionInfoTypeEnum.AverageOpenPrice);
            if (break_even != null)
            {
                break_even.Visible = false;
            }
            if (average != null)
            {
                average.Visible = true;
            }
        }
        /// <summary>
        /// Shows net quantity and hides long/short quantity; ShowLongShortQty does the reverse.
        /// Callers rely on exactly one of the two staying visible.
        /// </summary>
        private void ShowNetQty()
        {
            var longShortQty = _items.First(x => x.Type == com.TalnoNor.Trading.controls.element.PositionInfoControl.PositionInfoTypeEnum.LongShortQty);
            var netQty = _items.First(x => x.Type == com.TalnoNor.Trading.controls.element.PositionInfoControl.PositionInfoTypeEnum.NetQTY);
            if (longShortQty != null)
            {
                longShortQty.Visible = false;
            }
            if (netQty != null)
            {
                netQty.Visible = true;
            }
        }
        private void ShowLongShortQty()
        {
            var netQty = _items.First(x => x.Type == com.TalnoNor.Trading.controls.element.PositionInfoControl.PositionInfoTypeEnum.NetQTY);
            var longShortQty = _items.First(x => x.Type == com.TalnoNor.Trading.controls.element.PositionInfoControl.PositionInfoTypeEnum.LongShortQty);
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
        /// Switches the P/L pair to currency without checking the toggle flag, so menu actions
        /// still work when clicking is disabled.
        /// </summary>
        public void SetPlCurrencyMode()
        {
            var plByTicks = _items.First(x => x.Type == com.TalnoNor.Trading.controls.element.PositionInfoControl.PositionInfoTypeEnum.PLByTicks);
            var plByCurrency = _items.First(x => x.Type == com.TalnoNor.Trading.controls.element.PositionInfoControl.PositionInfoTypeEnum.PLByCurrency);
            if (plByTicks != null)
            {
                plByTicks.Visible = false;
            }
            if (plByCurrency != null)
            {
                plByCurrency.Visible = true;
            }
        }
        public void SetPlTicksMode()
        {
            var plByCurrency = _items.First(x => x.Type == com.TalnoNor.Trading.controls.element.PositionInfoControl.PositionInfoTypeEnum.PLByCurrency);
            var plByTicks = _items.First(x => x.Type == com.TalnoNor.Trading.controls.element.PositionInfoControl.PositionInfoTypeEnum.PLByTicks);
            if (plByCurrency != null)
            {
                plByCurrency.Visible = false;
            }
            if (plByTicks != null)
            {
                plByTicks.Visible = true;
            }
        }
        /// <summary>
        /// The menu item's Tag carries the action. A tag that matches none of the cases leaves
        /// every item unchanged.
        /// </summary>
        public void OnMenuItemClick(object sender, EventArgs e)
        {
            var op = sender as ToolStripMenuItem;
            if (sender == null)
            {
                return;
            }
            switch ((PositionMenuAction)op.Tag)
            {
                case PositionMenuAction.ShowAverage:
                    ShowAverageOpenPrice();
                    return;
                case PositionMenuAction.ShowBreakEven:
                    ShowBreakEven();
                    return;
                case PositionMenuAction.ShowNetQty:
                    ShowNetQty();
                    return;
                case PositionMenuAction.ShowLongShortQty:
                    ShowLongShortQty();
                    return;
                case PositionMenuAction.ShowCurrency:
                    SetPlCurrencyMode();
                    return;
                case PositionMenuAction.ShowTicks:
                    SetPlTicksMode();
                    return;
            }
        }
        /// <summary>
        /// Each colour pair found under its property key is copied to every item as primary and
        /// alternate colours. A key that is missing leaves that colour untouched on all items, and
        /// a null or empty dictionary changes nothing.
        /// </summary>
        private void ApplyColors(Dictionary<string, PairColor> colors)
        {
            if (colors != null && colors.Count > 0)
            {
                PairColor color = colors.ContainsKey("property.BuyColor") ? colors["property.BuyColor"] : null;
                PairColor color2 = colors.ContainsKey("property.SellColor") ? colors["property.SellColor"] : null;
                PairColor color3 = colors.ContainsKey("property.ProfitColor") ? colors["property.ProfitColor"] : null;
                PairColor color4 = colors.ContainsKey("property.LossColor") ? colors["property.LossColor"] : null;
                foreach (var w in _items)
                {
                    if (color != null)
                    {
                        w.BuyColor = color.Color1;
                        w.BuyColorAlt = color.Color2;
                    }
                    if (color2 != null)
                    {
                        w.SellColor = color2.Color1;
                        w.SellColorAlt = color2.Color2;
                    }
                    if (color3 != null)
                    {
                        w.ProfitColor = color3.Color1;
                        w.ProfitColorAlt = color3.Color2;
                    }
                    if (color4 != null)
                    {
                        w.LossColor = color4.Color1;
                        w.LossColorAlt = color4.Color2;
                    }
                }
            }
        }
        public void Localize()
        {
            if (_items != null && _items.Count > 0)
            {
                foreach (var i in _items)
                {
                    i.Localize();
                }
            }
        }
        /// <summary>
        /// The four panel-level colour properties are read from the first item, which stands in for
        /// all of them because ApplyColors always sets the same colours on every item. These share
        /// the colours_param group and sort indices 0 to 3, and each item's own properties follow.
        /// Returns null when there are no items.
        /// </summary>
        public ArrayList Properties
        {
            get
            {
                var obj = (_items.Count > 0) ? _items[0] : null;
                if (obj == null)
                {
                    return null;
                }
                var list = new ArrayList();
                DynProperty item = new DynProperty("property.BuyColor", new PairColor(obj.BuyColor, obj.BuyColorAlt), 183, "property.colors_param")
                {
                    SortIndex = 0
                };
                list.Add(item);
                item = new DynProperty("property.SellColor", new PairColor(obj.SellColor, obj.SellColorAlt), 183, "property.colors_param")
                {
                    SortIndex = 1
                };
                list.Add(item);
                item = new DynProperty("property.ProfitColor", new PairColor(obj.ProfitColor, obj.ProfitColorAlt), 183, "property.colors_param")
                {
                    SortIndex = 2
                };
                list.Add(item);
                item = new DynProperty("property.LossColor", new PairColor(obj.LossColor, obj.LossColorAlt), 183, "property.colors_param")
                {
                    SortIndex = 3
                };
                list.Add(item);
                foreach (var c in _items)
                {
                    list.AddRange(c.Properties);
                }
                return list;
            }
        }
        /// <summary>
        /// Collects whichever of the four colour pairs the edited list contains, keyed by property
        /// name, for ApplyColors.
        /// </summary>
        public void callBack(ArrayList properties)
        {
            var dictionary = new Dictionary<string, PairColor>();
            var propertyByName = DynProperty.FindProperty(properties, "property.BuyColor");
            if (propertyByName != null && propertyByName.Value is PairColor)
            {
                dictionary.Add(propertyByName.Name, propertyByName.Value as PairColor);
            }
            propertyByName = DynProperty.FindProperty(properties, "property.SellColor");
            if (propertyByName != null && propertyByName.Value is PairColor)
            {
                dictionary.Add(propertyByName.Name, propertyByName.Value as PairColor);
            }
            propertyByName = DynProperty.FindProperty(properties, "property.ProfitColor");
            if (propertyByName != null && propertyByName.Value is PairColor)
            {
                dictionary.Add(propertyByName.Name, propertyByName.Value as PairColor);
            }
            propertyByName = DynProperty.FindProperty(properties, "property.LossColor");
            if (propertyByName != null && propertyByName.Value is PairColor)
            {
                dictionary.Add(propertyByName.Name, propertyByName.Value as PairColor);
            }
            foreach (var c in _items)
            {
                // Each item first applies the full property list itself. The visibility pinning
                // below then overrides anything that call set for the P/L pair.
                c.callBack(properties);
                // With the toggle disabled, ticks is forced hidden and currency visible, so there
                // is no click-based way back to ticks.
                if (!_plToggleEnabled)
                {
                    if (c.Type == com.TalnoNor.Trading.controls.element.PositionInfoControl.PositionInfoTypeEnum.PLByTicks)
                    {
                        c.Visible = false;
                    }
                    else if (c.Type == com.TalnoNor.Trading.controls.element.PositionInfoControl.PositionInfoTypeEnum.PLByCurrency)
                    {
                        c.Visible = true;
                    }
                }
            }
            // Panel-level colours are applied after every item's own callBack, so they win over
            // any colour values an item picked up from the same list.
            ApplyColors(dictionary);
        }
    }
}
