/*
 * Shows forward-curve values in an undocked info window, one column per data key, for the price
 * under the mouse or for a fixed price. The data provider supplies the keys at construction and
 * again in RebuildItems, and supplies a list of value strings per key in UpdateData.
 * UpdateClientRect measures the visible items to set the window's width and height and keep it
 * inside the chart. DrawItem then draws each item's title with its values stacked under it and
 * moves right to the next column. Dispose clears the provider, which Localize and UpdateData treat
 * as the disposed state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using AppCore;
using com.TalnoNor.Trading.util;
using InfoProviders;
using Localization;

namespace Charting
{
    public partial class ForwardCurveInfoWindow : InfoWindow
    {
        /// <summary>
        /// Used in place of the mouse position whenever _manualUpdateItems is set.
        /// </summary>
        public double FixedValue { get { return _defaultAtTheMoneyValue; } set { _defaultAtTheMoneyValue = value; } }

        private IInfoWindowDataProvider _dataProvider;

        /// <summary>
        /// Bold copy of the current font made by the Font setter; this class owns it and disposes
        /// it.
        /// </summary>
        private Font _ownedBoldFont;

        /// <summary> Provides info window specific data (displaying them) </summary>
        public ForwardCurveInfoWindow(ChartWindow2 window, IInfoWindowDataProvider dataProvider) : base(window)
        {
            // Each provider key becomes one gray list item with the regular theme font; a null or
            // empty key list leaves the window with no items. A duplicate key would make
            // Dictionary.Add throw here, whereas RebuildItems skips duplicates.
            _dataProvider = dataProvider;
            _itemsContent = new Dictionary<string, InfoWindowListItem>();
            _DockType = DockState.Undocked;
            _chartFont = ThemeProvider.ThemeManager().Theme.Font_11_25px_regular;
            var itemKeys = dataProvider.GetItemKeys();
            if (itemKeys != null && itemKeys.Count > 0)
            {
                foreach (var itemKey in itemKeys)
                {
                    var infoWindowItem = new InfoWindowListItem { ValueColor = Color.Gray, Font = ThemeProvider.ThemeManager().Theme.Font_11_25px_regular };
                    _itemsContent.Add(itemKey, infoWindowItem);
                }
            }
        }

        /// <summary>
        /// The provider is cleared before the base dispose, and the bold font is released
        /// afterwards.
        /// </summary>
        public override void Dispose()
        {
            _dataProvider = null;
            base.Dispose();
            _ownedBoldFont?.Dispose();
            _ownedBoldFont = null;
        }

        /// <summary>
        /// The setter discards the value, so the dock state stays at what _DockType holds, which
        /// the constructor sets to Undocked.
        /// </summary>
        public override DockState Docked
        {
            get { return _DockType; }
            set
            {
                //not changeable
            }
        }

        public override Font Font
        {
            set
            {
                if (_itemsContent == null) //if disposed
                {
                    return;
                }
                // Besides storing the font, the setter applies it to every item and sets the row
                // step to font height plus 2. It must run again whenever items are replaced, as
                // RebuildItems does.
                _chartFont = value;
                // A bold copy is created on every set; the previous copy made here is
                // disposed.
                _ownedBoldFont?.Dispose();
                _ownedBoldFont = new Font(value, FontStyle.Bold);
                _chartBoldFont = _ownedBoldFont;
                foreach (string key in _itemsContent.Keys)
                {
                    _itemsContent[key].Font = _chartFont;
                }
                _itemStep = _chartFont.Height + 2;
            }
            get { return _chartFont; }
        }

        /// <summary>
        /// _formWidth comes from the last UpdateClientRect.
        /// </summary>
        protected override int GetUndockedWidth => _formWidth;

        protected override List<InfoWindowItem> GetCandidatesToDraw()
        {
            List<InfoWindowItem> candidates = new List<InfoWindowItem>();
            foreach (string key in _itemsContent.Keys)
            {
                candidates.Add(_itemsContent[key]);
            }
            return candidates;
        }

        protected override void UpdateCloseLabel()
        {
        }

        public override void Localize()
        {
            if (_dataProvider == null) //if disposed
            {
                return;
            }

            foreach (KeyValuePair<string, InfoWindowListItem> pair in _itemsContent)
            {
                // Titles are looked up by item key, so every provider key needs a matching
                // localization entry.
                pair.Value.Title = Localizer.GetValue($"panel.forwardCurve.infoWindow.{pair.Key}");
            }

            if (ShortMode)
            {
                foreach (KeyValuePair<string, InfoWindowListItem> pair in _itemsContent)
                {
                    // Short mode cuts each title to its first character and a colon; for example,
                    // a title "Price" becomes "P:".
                    pair.Value.Title = $"{pair.Value.Title[0]}:";
                }
            }
        }

        protected override void ClearItems()
        {
            foreach (InfoWindowListItem item in _itemsContent.Values)
            {
                // While Amounts is empty, DrawItemValue draws this placeholder through the base
                // path.
                item.Amount = "---";
                item.UpdateLenghts(0, true);
            }
        }

        protected override ArrayList GetViewProperties(string group, string separatorGroup = null)
        {
            ArrayList retval = new ArrayList();

            // Adds one boolean visibility property per key, sorted from index 2 in key order. They
            // are editable only while the preferred dock state isn't Undocked.
            int sorting = 2;
            foreach (KeyValuePair<string, InfoWindowListItem> pair in _itemsContent)
            {
                var dp = new DynProperty(pair.Key, pair.Value.Visible, 4, group);
                dp.SortIndex = sorting++;
                dp.SeparatorGroup = separatorGroup;
                dp.EnabilityValue = new[] { (int)DockState.TopLeft, (int)DockState.TopRight };
                dp.Enabled = _dockPreference != DockState.Undocked;
                retval.Add(dp);
            }
            return retval;
        }

        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);

            DynProperty dp = null;
            foreach (KeyValuePair<string, InfoWindowListItem> pair in _itemsContent)
            {
                dp = DynProperty.FindProperty(properties, pair.Key);
                // Only boolean values are applied, so a missing or differently typed property
                // leaves that item's visibility unchanged.
                if (dp != null && dp.Value is bool)
                {
                    pair.Value.Visible = (bool)dp.Value;
                }
            }
        }

        protected override void UpdateData(object obj)
        {
            if (_tranformationWindow == null || _dataProvider == null)
            {
                return;
            }

            // The mouse X coordinate is converted through _tranformationWindow.Right, and the
            // result is the argument passed to the provider.
            double yValue = (double)_tranformationWindow.Right.CanvasToPrice(_lastMousePoint.X);

            if (_manualUpdateItems)
            {
                // Manual mode overrides the mouse value, and auto-rounding applies after either
                // source; for example, 101.6 becomes 102.
                yValue = FixedValue;
            }

            if (_isAutoRound)
            {
                yValue = Math.Round(yValue);
            }

            foreach (KeyValuePair<string, InfoWindowListItem> pair in _itemsContent)
            {
                // Each item's value list is replaced with a fresh list from the provider.
                pair.Value.Amounts = _dataProvider.GetValue(yValue, pair.Key).ToList();
            }
        }

        protected override void DrawItem(Graphics gr, InfoWindowItem item, ref int curX, ref int curY, Rectangle rect)
        {
            int xCached = curX;
            rect.Y = curY;
            rect.X = curX;

            // Undocked, the title spans the whole form width; otherwise it spans just the item's
            // label width. Both the title and value rectangles are clipped at the content
            // rectangle's right edge, and drawing stops if a rectangle starts at or past that
            // edge.
            rect.Width = Docked == DockState.Undocked ? _formWidth : item.LabelWidth;

            if (rect.Left >= _tranformationWindow.ContentRectangle.Right)
            {
                return;
            }
            if (rect.Right > _tranformationWindow.ContentRectangle.Right)
            {
                rect.Width = _tranformationWindow.ContentRectangle.Right - rect.Left;
            }

            //draw the title
            gr.DrawString(item.Title, item.Font, item.ForeBrush ?? _titleBrush, rect, _horCenterAlign);

            rect.X = curX;
            rect.Width = item.ValueWidth;

            if (rect.Left >= _tranformationWindow.ContentRectangle.Right)
            {
                return;
            }
            if (rect.Right > _tranformationWindow.ContentRectangle.Right)
            {
                rect.Width = _tranformationWindow.ContentRectangle.Right - rect.Left;
            }
            // Values start one row step below the title.
            rect.Y += _itemStep;
            curY = rect.Y;

            DrawItemValue(gr, item, ref curX, ref curY, xCached, rect);
            // After the values, the next item starts to the right by the wider of the label and
            // the content. curY goes back to 7 px below the top of the result rectangle, so every
            // title lines up in one row.
            curX += Math.Max(item.LabelWidth, item.MeasureContentWidth(Docked, 10, 10));
            curY = _resultRect.Y + 10 - 3;
        }

        protected override void DrawItemValue(Graphics gr, InfoWindowItem item, ref int curX, ref int curY, int xCached, Rectangle rect)
        {
            var ia = item as InfoWindowListItem;
            var curXCached = curX;
            // The base draws single values: non-list items, and list items with no Amounts but a
            // set Amount, such as the "---" placeholder. A list item with neither draws nothing.
            if (ia == null || ((ia.Amounts.Count == 0) && (ia.Amount != null)))
            {
                base.DrawItemValue(gr, item, ref curX, ref curY, xCached, rect);
            }
            else
            {
                if (ia.Amounts.Count == 0)
                {
                    return;
                }
                for (int i = 0; i < ia.Amounts.Count; i++)
                {
                    var amount = ia.Amounts[i];
                    // Empty entries show as "---". Entry i uses ListBrushes[i] when it exists and
                    // is non-null, and the value brush otherwise.
                    gr.DrawString(string.IsNullOrEmpty(amount) ? "---" : amount, item.Font,
                        ia.ListBrushes.Count > i && ia.ListBrushes[i] != null ? ia.ListBrushes[i] : ia.ValueBrush, rect,
                        _horCenterAlign);
                    curY += _itemStep;
                    rect.X = curX;
                    rect.Y = curY;
                }

                curX += item.MeasureContentWidth(Docked, 10, 10);
            }
            // curX is put back to its entry value before returning; DrawItem does the horizontal
            // advance.
            curX = curXCached;
        }

        protected override List<InfoWindowItem> UpdateClientRect(Graphics gr, ChartWindow2 window)
        {
            List<InfoWindowItem> candidates = new List<InfoWindowItem>();
            int resultSize = 0, resultDrawingValues = 0;
            foreach (InfoWindowListItem iw in GetCandidatesToDraw())
            {
                // Only supported, visible items are laid out and returned for drawing.
                if (iw.Supported && iw.Visible)
                {
                    candidates.Add(iw);
                    int titleSize = iw.FitLabelWidth((int)gr.MeasureString(iw.Title, iw.Font).Width + 5, true);
                    int valueSize = iw.MeasureContentWidth(Docked, 10, 10);
                    valueSize = iw.UpdateLenghts(valueSize, false);
                    resultDrawingValues = Math.Max(resultDrawingValues, iw.Amounts.Count);
                    // Width is the sum over items of the wider of title and values, plus 10 in
                    // total. Height holds one title row plus as many rows as the longest value
                    // list. Example: a row step of 17 and a longest list of 3 give 17 × 4 + 10 + 2
                    // = 80 px.
                    resultSize += (Math.Max(valueSize, titleSize));
                }
            }

            _formWidth = resultSize + 10;
            Rectangle chartRect = window.ContentRectangle;
            _resultRect.Height = _itemStep * (resultDrawingValues + 1) + 10 + 2;
            _resultRect.Width = _formWidth;
            //-- check if can fit below and right of chart view
            if (_resultRect.Bottom > chartRect.Bottom && chartRect.Height >= _resultRect.Height)
            {
                // The window moves up only when it overflows the bottom and the chart is tall
                // enough to hold it. X is then clamped inside the chart's left and right edges.
                _resultRect.Y = chartRect.Bottom - _resultRect.Height;
            }
            if ((_resultRect.X < chartRect.X))
            {
                _resultRect.X = chartRect.X;
            }
            if ((_resultRect.Right > chartRect.Right))
            {
                _resultRect.X -= (_resultRect.Right - chartRect.Right);
            }
            //-- Check if fit in chart view
            if (_resultRect.Y < window.IndicatorTime)
            {
                // These minimums are applied last, so they override the earlier fitting even if
                // the window then overflows again.
                _resultRect.Y = window.IndicatorTime;
            }
            if (_resultRect.X < window.IndicatorPrice)
            {
                _resultRect.X = window.IndicatorPrice;
            }

            _lastViewCount = candidates.Count;
            return candidates;
        }

        public void SetColors(Color[] colorsMap)
        {
            if (colorsMap == null)
            {
                return;
            }
            foreach (var vp in _itemsContent.Values)
            {
                // Each item gets its own copy of the color list, so later changes to the array or
                // to one item's list don't affect the others.
                vp.ListColors = new List<Color>(colorsMap);
            }
        }

        /// <summary> Reset current list of data parameters and visibility list by dataprovider GetItemKeys </summary>
        public void RebuildItems()
        {
            //caching current visibility map and foreground map
            Dictionary<string, bool> keyVisibilityMap = new Dictionary<string, bool>();
            // Visibility and colors are cached by key so they survive the rebuild; keys the
            // provider drops lose their settings.
            Dictionary<string, List<Color>> keyForeCollorMap = new Dictionary<string, List<Color>>();
            foreach (var val in _itemsContent)
            {
                keyVisibilityMap.Add(val.Key, val.Value.Visible);
                keyForeCollorMap.Add(val.Key, val.Value.ListColors);
            }
            _itemsContent = new Dictionary<string, InfoWindowListItem>();
            foreach (string itemKey in _dataProvider.GetItemKeys())
            {
                // Duplicate provider keys are skipped. New items start light blue and get the
                // current font only through the Font reassignment below.
                if (!_itemsContent.ContainsKey(itemKey))
                {
                    var item = new InfoWindowListItem { ValueColor = Color.LightBlue };
                    if (keyVisibilityMap.ContainsKey(itemKey))
                    {
                        item.Visible = keyVisibilityMap[itemKey];
                    }
                    if (keyForeCollorMap.ContainsKey(itemKey))
                    {
                        item.ListColors = keyForeCollorMap[itemKey];
                    }
                    _itemsContent.Add(itemKey, item);
                }
            }
            // Reassigning Font applies it to the new items and recomputes the step, and Localize
            // gives them titles; both must follow the rebuild.
            Font = Font; //update width and step
            Localize();
        }
    }
}
