/*
 * Shows option greeks (intrinsic P&L, P&L, delta, gamma, vega, theta, rho and a multi-line what-if
 * list) for the price under the cursor or for a pinned underlying price. InitItems fixes the set
 * of items; UpdateData asks the calculator for greeks at the chosen price and formats each value
 * into its item, clearing all items when no result comes back. DrawItemValue lays the what-if
 * values out side by side, or stacked when docked at the bottom. SetItemColors assigns brushes per
 * item, and the Properties getter combines the base, visibility and view groups and leaves the
 * font and colour group empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using ChartStyles;
using com.TalnoNor.Trading.util;

namespace Charting
{
    /// <summary>
    /// Extension class for chart. Represents the functionality for displaying of info window of chart.
    /// </summary>
    public class GreeksInfoWindow: DataBoxWindow
    {
        private GreeksCalculator calculator;
        private int maxDigits;
        private double underlyingPrice;

        /// <inheritdoc />
        public override DockMode Docked
        {
            get { return base.Docked; }
            set
            {
                // Setting the current mode again does nothing; a real change clears the item
                // values so none stay from the old layout.
                if (dockMode == value)
                    return;

                base.Docked = value;
                ClearItems();
            }
        }

        /// <summary>
        /// Gets or sets the monitored value.
        /// </summary>
        public double UnderlyingPrice
        {
            get { return underlyingPrice; }
            set { underlyingPrice = value; }
        }

        /// <summary>
        /// Initializes a new instance of GreeksInfoWindow class.
        /// </summary>
        /// <param name="window">The container.</param>
        public GreeksInfoWindow(ChartWindow window) : base(window)
        {
            calculator = new GreeksCalculator();
            itemGroup = ItemGroup.HorizontalMiddle;
        }

        /// <inheritdoc />
        protected override void UpdateData(Object obj)
        {
            if (chartWindow == null || calculator == null)
                return;

            // The pinned underlying price is used when pinned; otherwise the price comes from the
            // cursor's X position.
            double timeStamp = UnderlyingPrice;
            if (!isPinned)
            {
                timeStamp = chartWindow.Scaler.PixelToValue(cursorLocation.X);
            }
            var greeks = calculator.Calculate(timeStamp);
            // A null result blanks every item instead of leaving stale values.
            if (greeks == null)
            {
                ClearItems();
                return;
            }
            foreach (InfoWindowItemType item in items.Keys)
            {
                switch (item)
                {
                    case InfoWindowItemType.IntrinsicPnL:
                        items[item].ValueText = FormatValue(greeks.IntrinsicPnL);
                        break;
                    case InfoWindowItemType.PnL:
                        items[item].ValueText = FormatValue(greeks.PnL);
                        break;
                    case InfoWindowItemType.Delta:
                        items[item].ValueText = FormatValue(greeks.Delta);
                        break;
                    case InfoWindowItemType.Gamma:
                        items[item].ValueText = FormatValue(greeks.Gamma);
                        break;
                    case InfoWindowItemType.Vega:
                        items[item].ValueText = FormatValue(greeks.Vega);
                        break;
                    case InfoWindowItemType.Theta:
                        items[item].ValueText = FormatValue(greeks.Theta);
                        break;
                    case InfoWindowItemType.Rho:
                        items[item].ValueText = FormatValue(greeks.Rho);
                        break;
                    case InfoWindowItemType.WhatIf:
                        var newWidthItem = items[item] as MultiLineItem;
                        if (newWidthItem != null)
                        {
                            // What-if values are rebuilt from scratch each update, one formatted
                            // line per what-if entry.
                            newWidthItem.Values.Clear();
                            if (greeks.WhatIf.Count > 0)
                            {
                                foreach (var whatIfItem in greeks.WhatIf)
                                {
                                    newWidthItem.Values.Add(FormatValue(whatIfItem.Value));
                                }
                            }
                        }
                        break;
                }
            }
        }

        /// <inheritdoc cref="DrawItemValue"/>
        protected override void DrawItemValue(Graphics gr, InfoWindowItem item, ref int curX, ref int curY, int xCached, Rectangle rect)
        {
            var newWidthItem = item as MultiLineItem;
            if (newWidthItem == null || newWidthItem.Values.Count == 0)
            {
                base.DrawItemValue(gr, item, ref curX, ref curY, xCached, rect);
                return;
            }
            
            for (int i = 0; i < newWidthItem.Values.Count; i++)
            {
                var itemText = newWidthItem.Values[i];
                gr.DrawString(string.IsNullOrEmpty(itemText) ? "---" : itemText, item.Font,
                    newWidthItem.ValueBrushes.Count <= i ? valueBrush : newWidthItem.ValueBrushes[i] ?? defaultValueBrush, rect, stringFormat);
                // Values share the item's value width equally; e.g. a width of 120 and 3 values
                // give 40 px each, and the rectangle narrows by 40 after each one.
                var itemWidth = item.ValueWidth / newWidthItem.Values.Count;
                curX += Docked != DockMode.Bottom ? itemWidth : 0;
                // When docked at the bottom the values stack vertically one rectangle height apart
                // instead of advancing horizontally.
                curY += Docked == DockMode.Bottom ? rect.Height : 0;
                rect.X = curX;
                rect.Width -= Docked == DockMode.Bottom ? 0: itemWidth;
                rect.Y = curY;
            }
        }

        /// <inheritdoc />
        protected override Dictionary<InfoWindowItemType, InfoWindowItem> InitItems()
        {
            // What-if is the only multi-line item; the rest show a single value.
            return new Dictionary<InfoWindowItemType, InfoWindowItem>()
            {
                {InfoWindowItemType.IntrinsicPnL, new InfoWindowItem()},
                {InfoWindowItemType.PnL, new InfoWindowItem()},
                {InfoWindowItemType.Delta, new InfoWindowItem()},
                {InfoWindowItemType.Gamma, new InfoWindowItem()},
                {InfoWindowItemType.Vega, new InfoWindowItem()},
                {InfoWindowItemType.Theta, new InfoWindowItem()},
                {InfoWindowItemType.Rho, new InfoWindowItem()},
                {InfoWindowItemType.WhatIf, new MultiLineItem()}
            };
        }

        /// <summary>
        /// Setup the color map properties of info window items.
        /// </summary>
        /// <param name="colorsMap">Map of colors.</param>
        public void SetItemColors(Dictionary<InfoWindowItemType, List<Color>> colorsMap)
        {
            if (colorsMap == null)
                return;

            foreach (var item in colorsMap)
            {
                // Null colour lists are skipped; what-if takes the whole list, and the other items
                // change only when exactly one colour is supplied.
                if (item.Value == null)
                    continue;

                if (item.Key == InfoWindowItemType.WhatIf)
                {
                    var newWidthItem = items[item.Key] as MultiLineItem;
                    if (newWidthItem != null)
                        newWidthItem.ValueColors = item.Value;
                }
                else if (item.Value.Count == 1)
                {
                    this.items[item.Key].ValueBrush = item.Value[0];
                }
            }
        }

        /// <inheritdoc />
        public override ArrayList Properties
        {
            get
            {
                var properties = new ArrayList();
                properties.AddRange(GetBaseProperties());
                // Each group gets a distinct numbered prefix in its separator name ahead of the
                // localized caption.
                properties.AddRange(GetVisibilityProperties("property.Info Window",
                    "#0#" + Localizer.GetString("property.VisibilitySeparatorGroup")));
                properties.AddRange(GetViewProperties("property.Info Window",
                    "#1#" + Localizer.GetString("property.ViewSeparatorGroup")));
                properties.AddRange(GetFontColorsProperties("property.Info Window",
                    "#2#" + Localizer.GetString("property.ColorsSeparatorGroup")));

                return properties;
            }
        }

        /// <summary>
        /// Get the font and color properties.
        /// </summary>
        /// <returns>Collection of font properties.</returns>
        /// <param name="group">group name.</param>
        /// <param name="separatorGroup">separatorGroup name.</param>
        protected override ArrayList GetFontColorsProperties(string group, string separatorGroup = null)
        {
            // Returning an empty list leaves the font and colour group out of Properties.
            return new System.Collections.ArrayList();
        }

        private string FormatValue(double value)
        {
            // The decimal count comes from the value's significant digits; a result of 10 or more
            // falls back to maxDigits. E.g. a result of 3 gives "F3", so 1.23456 prints as
            // "1.235".
            var digitsToRound = Utils.GetSignificantDigits(value, 2, maxDigits);
            var format = "F" + (digitsToRound < 10 ? digitsToRound : maxDigits).ToString();

            return value.ToString(format);
        }

        /// <inheritdoc />
        public override void Dispose()
        {
            if (calculator != null)
            {
                // The calculator is released and set to null, which makes UpdateData return early
                // afterwards.
                calculator.Dispose();
                calculator = null;
            }

            base.Dispose();
        }

        #region Fields

        protected internal bool isPinned;

        #endregion

        #region Fields

        protected internal DockMode dockMode;

        #endregion
    }
}
