/*
 * Shows option greeks and profit figures in an info window, for the price under the mouse or for a
 * manual price. UpdateData feeds that price to the AmountDecimalPlaces analyzer and writes each
 * result, formatted by BeautyAmount, into the matching item built by InitItems. The WhatIf item
 * holds a list of values, which DrawItemValue lays out across the value area when docked and down
 * it when undocked. Changing the dock state clears the shown values.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using Analytics;
using com.TalnoNor.Trading.util;
using Localization;

namespace Charting
{
    public partial class GreeksInfoWindow : InfoWindow
    {
        public override DockState Docked
        {
            get { return base.Docked; }
            set
            {
                // Setting the same state does nothing. A real change resets every item through
                // ClearItems, so stale values are not drawn in the new layout.
                if (_DockType == value)
                {
                    return;
                }
                base.Docked = value;
                ClearItems();
            }
        }
        /// <summary>
        /// Used instead of the mouse position when _manualUpdateItems is set.
        /// </summary>
        public double ManualPrice { get { return _defaultAtTheMoneyValue; } set { _defaultAtTheMoneyValue = value; } }

        public GreeksInfoWindow(ChartWindow2 window) : base(window)
        {
            _amountDecimalPlaces = new AmountDecimalPlaces();
            _itemGroup = ItemGroup.Options;
        }

        protected override void UpdateData(object obj)
        {
            if (_tranformationWindow == null || _amountDecimalPlaces == null)
            {
                return;
            }

            double valueX = ManualPrice;
            if (!_manualUpdateItems)
            {
                valueX = _tranformationWindow.Right.CanvasToPrice(_lastMousePoint.X);
            }
            var values = _amountDecimalPlaces.AtTheMoneyValueAnalyzer(valueX);
            // A null result from the analyzer clears every item rather than leaving old values on
            // screen.
            if (values == null)
            {
                ClearItems();
                return;
            }

            // Only each item's Amount is assigned, which does not add or remove dictionary
            // entries, so the enumeration of _items can continue.
            foreach (KeyValuePair<InfoWindowItemType, InfoWindowItem> item in _items)
            {
                switch (item.Key)
                {
                    case InfoWindowItemType.IntrinsicPnL:
                        _items[item.Key].Amount = BeautyAmount(values.IntrinsicPnL);
                        break;
                    case InfoWindowItemType.PnL:
                        _items[item.Key].Amount = BeautyAmount(values.PnL);
                        break;
                    case InfoWindowItemType.Delta:
                        _items[item.Key].Amount = BeautyAmount(values.Delta);
                        break;
                    case InfoWindowItemType.Gamma:
                        _items[item.Key].Amount = BeautyAmount(values.Gamma);
                        break;
                    case InfoWindowItemType.Vega:
                        _items[item.Key].Amount = BeautyAmount(values.Vega);
                        break;
                    case InfoWindowItemType.Theta:
                        _items[item.Key].Amount = BeautyAmount(values.Theta);
                        break;
                    case InfoWindowItemType.Rho:
                        _items[item.Key].Amount = BeautyAmount(values.Rho);
                        break;
                    case InfoWindowItemType.WhatIf:
                        InfoWindowListItem ia = _items[item.Key] as InfoWindowListItem;
                        if (ia != null)
                        {
                            // The list is emptied first, so an empty WhatIfValues leaves no
                            // entries. Values are appended in the dictionary's enumeration order.
                            ia.Amounts.Clear();
                            if (values.WhatIfValues.Count > 0)
                            {
                                foreach (KeyValuePair<int, double> whtValues in values.WhatIfValues)
                                {
                                    ia.Amounts.Add(BeautyAmount(whtValues.Value));
                                }
                            }
                        }
                        break;
                }
            }
        }

        protected override void DrawItemValue(Graphics gr, InfoWindowItem item, ref int curX, ref int curY, int xCached, Rectangle rect)
        {
            InfoWindowListItem ia = item as InfoWindowListItem;
            // Non-list items and empty lists are drawn by the base as a single value.
            if (ia == null || ia.Amounts.Count == 0)
            {
                base.DrawItemValue(gr, item, ref curX, ref curY, xCached, rect);
                return;
            }

            for (int i = 0; i < ia.Amounts.Count; i++)
            {
                var amount = ia.Amounts[i];
                gr.DrawString(string.IsNullOrEmpty(amount) ? "---" : amount, item.Font,
                    ia.ListBrushes.Count <= i ? _amountBrush : ia.ListBrushes[i] ?? _titleBrush,
                    rect, _horCenterAlign);
                // Docked, each value takes an equal share of ValueWidth side by side, and the
                // rectangle shrinks by that share. Undocked, values stack downward by the
                // rectangle height. Example: a ValueWidth of 120 with three values gives 40 px
                // steps.
                var iaPartLenghtWidth = item.ValueWidth / ia.Amounts.Count;
                curX += Docked != DockState.Undocked ? iaPartLenghtWidth : 0;
                curY += Docked == DockState.Undocked ? rect.Height : 0;
                rect.X = curX;
                rect.Width -= Docked == DockState.Undocked ? 0 : iaPartLenghtWidth;
                rect.Y = curY;
            }

        }

        /// <summary>
        /// Creates seven single-value items plus the WhatIf list item; UpdateData and ApplyColors
        /// act on these keys.
        /// </summary>
        protected override Dictionary<InfoWindowItemType, InfoWindowItem> InitItems()
        {
            return new Dictionary<InfoWindowItemType, InfoWindowItem>()
            {
                {InfoWindowItemType.IntrinsicPnL, new InfoWindowItem()},
                {InfoWindowItemType.PnL, new InfoWindowItem()},
                {InfoWindowItemType.Delta, new InfoWindowItem()},
                {InfoWindowItemType.Gamma, new InfoWindowItem()},
                {InfoWindowItemType.Vega, new InfoWindowItem()},
                {InfoWindowItemType.Theta, new InfoWindowItem()},
                {InfoWindowItemType.Rho, new InfoWindowItem()},
                {InfoWindowItemType.WhatIf, new InfoWindowListItem()},
            };
        }

        public void ApplyColors(Dictionary<InfoWindowItemType, List<Color>> colorsMap)
        {
            if (colorsMap == null)
            {
                return;
            }

            foreach (var value in colorsMap)
            {
                if (value.Value == null)
                {
                    continue;
                }
                // WhatIf takes the whole color list. Any other item takes a color only when the
                // list holds exactly one; otherwise it keeps its color. Keys must exist in _items,
                // since the dictionary indexer throws otherwise.
                if (value.Key == InfoWindowItemType.WhatIf)
                {
                    InfoWindowListItem ia = _items[value.Key] as InfoWindowListItem;
                    if (ia != null)
                    {
                        ia.ListColors = value.Value;
                    }
                }
                else
                {
                    if (value.Value.Count == 1)
                    {
                        _items[value.Key].ValueColor = value.Value[0];
                    }
                }
            }
        }

        public override ArrayList Properties
        {
            get
            {
                // Builds the list from the position, visibility, view and font-color groups, each
                // under its own localized separator group. The font-color part is empty because of
                // the override below.
                ArrayList retval = new ArrayList();
                retval.AddRange(GetPositionProperties());
                retval.AddRange(GetVisibilityProperties("property.Info Window", "#0#" + Localizer.GetValue("property.VisibilitySeparatorGroup")));
                retval.AddRange(GetViewProperties("property.Info Window", "#1#" + Localizer.GetValue("property.ViewSeparatorGroup")));
                retval.AddRange(GetFontColorsProperties("property.Info Window", "#2#" + Localizer.GetValue("property.ColorsSeparatorGroup")));
                return retval;
            }
        }

        protected override ArrayList GetFontColorsProperties(string group, string separatorGroup = null)
        {
            return new ArrayList();
        }

        private string BeautyAmount(double value)
        {
            // A count of 10 or more falls back to maximumDecimalPlaces. For example, 3 places
            // formats 1.23456 as "1.235".
            int decimalPlaces = Utils.GetDecimalPlaces(value, 2, maximumDecimalPlaces);
            return value.ToString("F" + (decimalPlaces < 10 ? decimalPlaces : maximumDecimalPlaces));
        }

        public override void Dispose()
        {
            // The analyzer is disposed and cleared first, so a later UpdateData returns at its
            // null check.
            if (_amountDecimalPlaces != null)
            {
                _amountDecimalPlaces.Dispose();
                _amountDecimalPlaces = null;
            }
            base.Dispose();
        }

    }
}
