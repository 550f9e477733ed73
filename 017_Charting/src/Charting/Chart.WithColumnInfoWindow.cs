/*
 * Shows a docked data box with one multi-line column per key that an item data provider supplies,
 * filled with the provider's values at the time under the cursor or at a pinned value. The
 * constructor and Rebuild create the columns from the provider's keys. Localize sets their labels,
 * and ApplyFont sets their fonts and the shared line height. UpdateData refreshes the values,
 * UpdateClientRect measures the columns and sizes and clamps the window, and DrawItem and
 * DrawItemValue then paint each column as a label line over a stack of value lines. The visibility
 * and view property methods expose a display-variant choice and one visibility flag per column,
 * and callBack reads those flags back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using AppHost;
using ChartStyles;
using com.TalnoNor.Trading.util;

namespace Charting
{
    using AppContext2 = AppHost.AppContext2;
    /// <summary>
    /// Extension class for chart. Represents the functionality for displaying of info window of chart.
    /// </summary>
    public class ForwardCurveInfoWindow : DataBoxWindow
    {
        /// <summary>
        /// Column items keyed by the provider's item keys; the dictionary's enumeration order is
        /// the left-to-right drawing order.
        /// </summary>
        private Dictionary<string, MultiLineItem> columns;
        /// <summary>
        /// Source of keys and values; once Dispose sets it to null, Localize and UpdateData return
        /// without doing anything.
        /// </summary>
        private ItemDataProvider dataProvider;
        private double underlyingValue;
        /// <summary>
        /// When set, UpdateData rounds the lookup time to a whole number before querying the
        /// provider.
        /// </summary>
        private bool roundValue;

        /// <summary>
        /// Gets or sets the monitored value.
        /// </summary>
        public double UnderlyingValue
        {
            get
            {
                return underlyingValue;
            }
            set
            {
                underlyingValue = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of ForwardCurveInfoWindow class.
        /// </summary>
        /// <param name="window">The container.</param>
        /// <param name="dataProvider">Data provider.</param>
        public ForwardCurveInfoWindow(ChartWindow window, ItemDataProvider dataProvider) : base(window)
        {
            // Columns are created once per distinct key; a null or empty key list leaves the
            // window with no columns until Rebuild runs.
            this.dataProvider = dataProvider;
            columns = new Dictionary<string, MultiLineItem>();
            // The window is fixed to left docking; the Docked setter below ignores assignments, so
            // this value stays in place.
            dockMode = DockMode.Left;
            font = AppContext2.GetInstance().GetFontSettings().GetDefaultFont();
            var keys = dataProvider.GetItemKeys();
            if (keys != null && keys.Count > 0)
            {
                foreach (var key in keys)
                {
                    // Duplicate keys from the provider are skipped so that Add cannot throw.
                    if (columns.ContainsKey(key))
                        continue;
                    var item = new MultiLineItem();
                    item.ValueBrush = Color.Gray;
                    item.Font = AppContext2.GetInstance().GetFontSettings().GetDefaultFont();
                    columns.Add(key, item);
                }
            }
        }

        /// <inheritdoc />
        public override void Dispose()
        {
            // Dropping the provider turns later data and label updates into no-ops.
            dataProvider = null;
            base.Dispose();
        }

        /// <inheritdoc />
        public override DockMode Docked
        {
            get
            {
                return dockMode;
            }

            // Setter is empty on purpose so the dock mode set in the constructor cannot be changed
            // from outside.
            set
            { }
        }

        /// <summary>
        /// Gets or sets the font of info window.
        /// </summary>
        public override Font Font
        {
            set
            { 
                // Setting the font also derives the bold variant and, through ApplyFont, pushes
                // the font to every column and recomputes lineHeight.
                font = value;
                boldFont = new Font(value, FontStyle.Bold);
                ApplyFont();
            }
            get
            {
                return font;
            }
        }

        /// <summary>
        /// Gets the width in Undocked mode.
        /// </summary>
        protected override int GetUndockedWidth
        {
            get
            {
                return itemsWidth;
            }
        }

        /// <inheritdoc />
        protected override List<InfoWindowItem> GetCandidatesToDraw()
        {
            // Every column is returned, visible or not; UpdateClientRect filters by IsAvailable
            // and IsVisible.
            var candidates = new List<InfoWindowItem>();
            foreach (var key in columns.Keys)
            {
                candidates.Add(columns[key]);
            }

            return candidates;
        }

        /// <inheritdoc />
        protected override void UpdateCloseLabel()
        {
        }

        /// <inheritdoc />
        public override void Localize()
        {
            if (dataProvider == null)
                return;

            foreach(var item in columns)
            {
                // Each label is looked up by the column key under the forward-curve info-window
                // prefix.
                item.Value.LabelText = Localizer.GetString("panel.forwardCurve.infoWindow." + item.Key.ToString());
            }

            if (ShortMode)
            {
                foreach(var item in columns)
                {
                    // In short mode the label is cut to its first character plus a colon, e.g.
                    // "Price" becomes "P:".
                    item.Value.LabelText = item.Value.LabelText[0].ToString() + ":";
                }
            }
        }

        /// <inheritdoc />
        protected override void ClearItems()
        {
            foreach (var item in columns.Values)
            {
                // The placeholder ValueText also sends DrawItemValue down the base drawing path
                // when a column has no values.
                item.ValueText = "---";
                item.SetValueWidth(0, true);
            }
        }

        /// <summary>
        /// Get the visibility properties.
        /// </summary>
        /// <returns>Collection of visibility properties.</returns>
        /// <param name="group">group name.</param>
        /// <param name="separatorGroup">separatorGroup name.</param>
        protected override ArrayList GetVisibilityProperties(string group, string separatorGroup = null)
        {
            var properties = new ArrayList();

            // Display variant combo: 1 shows a separate window, 2 attaches it to the cursor and 0
            // hides it.
            var comboProp = new PropertyItem("chart.infoWindow.displayVariants", (int)displayMode, 185, group)
            {
                SeparatorGroup = separatorGroup,
                Order = 0
            };

            var comboBoxItems = new Utils.ComboItem[] 
            {
                new Utils.ComboItem(Localizer.GetString("chart.infoWindow.displayVariants.SeparateWindow"), 1),
                new Utils.ComboItem(Localizer.GetString("chart.infoWindow.displayVariants.AttachedToCursor"), 2),
                new Utils.ComboItem(Localizer.GetString("chart.infoWindow.displayVariants.Hidden"), 0)
            };
            comboProp.Items = comboBoxItems;
            // Each column key is added as a dependent as well, so the per-column visibility flags
            // are tied to this combo's value.
            comboProp.DependentProperties.AddRange(new string[] { "chart.infoWindow.shortMode", "property.infoWindow_fore_back_color" });
            comboProp.DependencyValue = 0;
            comboProp.Order = 0;
            foreach (var key in columns)
            {
                comboProp.DependentProperties.Add(key.Key);
            }

            properties.Add(comboProp);

            return properties;
        }

        /// <summary>
        /// Get the view properties.
        /// </summary>
        /// <returns>Collection of view properties.</returns>
        /// <param name="group">group name.</param>
        /// <param name="separatorGroup">separatorGroup name.</param>
        protected override ArrayList GetViewProperties(string group, string separatorGroup = null)
        {
            var properties = new ArrayList();
            // Column flags are ordered from 2 onward so they sort after the display-variant combo.
            int num = 2;
            foreach (var key in columns)
            {
                var item = new PropertyItem(key.Key, key.Value.IsVisible, 4, group);
                item.Order = num++;
                item.SeparatorGroup = separatorGroup;
                // Column flags are shown only for the separate-window and attached-to-cursor
                // variants and are disabled while the window is hidden.
                item.VisibleForValues = new int[] { 1, 2 };
                item.IsEnabled = (int)displayMode != 0;
                properties.Add(item);
            }

            return properties;
        }

        /// <inheritdoc />
        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);

            PropertyItem itemProp = null;
            foreach (var key in columns)
            {
                itemProp = PropertyItem.Find(properties, key.Key);

                // Only boolean values are applied; a missing property or a value of another type
                // leaves the column's visibility unchanged.
                if (itemProp != null && itemProp.GetValue() is bool)
                {
                    key.Value.IsVisible = (bool)itemProp.GetValue();
                }
            }
        }

        /// <inheritdoc />
        protected override void UpdateData(Object obj)
        {
            if (chartWindow == null || dataProvider == null)
                return;

            // The cursor's X pixel is turned into a scale value; a pinned window uses
            // UnderlyingValue instead.
            double timeStamp = chartWindow.Scaler.PixelToValue(cursorLocation.X);
            if (isPinned)
            {
                timeStamp = UnderlyingValue;
            }

            if (roundValue)
                timeStamp = Math.Round(timeStamp);


            foreach (var item in columns)
            {
                // Each column's value list is replaced by the provider's values for that key at
                // the chosen time.
                item.Value.Values = dataProvider.GetValue(timeStamp, item.Key).ToList();
            }
        }

        /// <inheritdoc />
        protected override void DrawItem(Graphics gr, InfoWindowItem item, ref int curX, ref int curY, Rectangle rect, int curY1)
        {
            int cachex = curX;
            rect.Y = curY;
            rect.X = curX;
            // When docked at the bottom the label gets the full items width; otherwise it gets the
            // column's measured label width.
            rect.Width = Docked == DockMode.Bottom ? itemsWidth : item.LabelWidth;
            // Items that start past the chart's right edge are skipped, and those that overhang it
            // are clipped to it.
            if (rect.Left >= chartWindow.ClientRectangle.Right)
                return;

            if (rect.Right > chartWindow.ClientRectangle.Right)
                rect.Width = (chartWindow.ClientRectangle.Right - rect.Left);

            gr.DrawString(item.LabelText, item.Font, item.LabelBrush ?? labelBrush, rect, stringFormat);
            rect.X = curX;
            rect.Width = item.ValueWidth;
            if (rect.Left >= chartWindow.ClientRectangle.Right)
                return;

            if (rect.Right > chartWindow.ClientRectangle.Right)
                rect.Width = (chartWindow.ClientRectangle.Right - rect.Left);

            // Values start one line below the label.
            rect.Y += lineHeight;
            curY = rect.Y;
            DrawItemValue(gr, item, ref curX, ref curY, cachex, rect);
            // The column advance is the wider of its label and its values; DrawItemValue restores
            // curX, so this line sets the step.
            curX += Math.Max(item.LabelWidth, item.GetWidth(Docked, 10, 10));
            // curY goes back to the row top so the next column's label aligns with this one.
            curY = curY1;
        }

        /// <summary>
		/// Draw value for item.
		/// </summary>
		/// <param name="gr">Graphics object.</param>
		/// <param name="item">Item object.</param>
		/// <param name="curX">Value of left coordinate.(x)</param>
		/// <param name="curY">Value of top coordinate.(y)</param>
		/// <param name="xCached">Default value of left coordinate.</param>
		/// <param name="rect">Rectangle object.</param>
        protected override void DrawItemValue(Graphics gr, InfoWindowItem item, ref int curX, ref int curY, int xCached, Rectangle rect)
        {
            MultiLineItem newWidthItem = item as MultiLineItem;
            int x = curX;
            // The base drawing path handles non-multi-line items and columns whose value list is
            // empty but still have ValueText, such as the "---" placeholder.
            if (newWidthItem == null || (newWidthItem.Values.Count == 0 && newWidthItem.ValueText != null))
            {
                base.DrawItemValue(gr, item, ref curX, ref curY, xCached, rect);
            }
            else
            {
                // With no values and no ValueText, nothing is drawn.
                if (newWidthItem.Values.Count == 0) return;

                for (int i = 0; i < newWidthItem.Values.Count; i++)
                {
                    var itemText = newWidthItem.Values[i];
                    // An empty value is shown as "---"; a value without its own brush at that
                    // index uses DefaultBrush.
                    gr.DrawString(string.IsNullOrEmpty(itemText) ? "---" : itemText, item.Font,
                        (newWidthItem.ValueBrushes.Count > i && newWidthItem.ValueBrushes[i] != null) ?
                        newWidthItem.ValueBrushes[i] : newWidthItem.DefaultBrush, rect, stringFormat);
                    curY += lineHeight;
                    rect.X = curX;
                    rect.Y = curY;
                }

                curX += item.GetWidth(Docked, 10, 10);
            }
            // curX is restored to its entry value so the caller alone decides how far to advance.
            curX = x;
        }

        /// <inheritdoc />
        protected override List<InfoWindowItem> UpdateClientRect(Graphics gr, ChartWindow window)
        {
            List<InfoWindowItem> candidates = new List<InfoWindowItem>();
            int curX = 0;
            int maxValues = 0;
            var mainframeRect = window.ClientRectangle;
            int width, nameWidth;
            foreach (MultiLineItem info in GetCandidatesToDraw())
            {
                if (info.IsAvailable && info.IsVisible)
                {
                    candidates.Add(info);
                    // Label width is the measured text width plus a 5 px margin.
                    nameWidth = info.SetLabelWidth((int)gr.MeasureString(info.LabelText, info.Font).Width + 5, true);

                    width = info.GetWidth(Docked, 10, 10);

                    width = info.SetValueWidth(width, false);
                    maxValues = Math.Max(maxValues, info.Values.Count);
                    // Each column takes the wider of its label and its values, and the window
                    // width is their sum plus 10.
                    curX += Math.Max(width, nameWidth);
                }
            }

            itemsWidth = curX + 10;

            // Height is one label line plus as many lines as the tallest column, plus 12 px; e.g.
            // lineHeight 20 and 3 values give 20 * 4 + 12 = 92.
            clientRect.Height = lineHeight * (maxValues + 1) + 10 + 2;
            clientRect.Width = itemsWidth;
            //If out of mainframe
            if (clientRect.Bottom > mainframeRect.Bottom && mainframeRect.Height >= clientRect.Height)
                clientRect.Y = mainframeRect.Bottom - clientRect.Height;

            if (clientRect.X < mainframeRect.X)
                //need to adjust position if out of screen beacause of the tooltip's width
                clientRect.X = mainframeRect.X;

            if (clientRect.Right > mainframeRect.Right)
                //need to adjust position if out of screen beacause of the tooltip's width
                clientRect.X -= clientRect.Right - mainframeRect.Right;

            //If out of main panelframe
            if (clientRect.Y < window.TopBound)
                clientRect.Y = window.TopBound;

            //If out of possible left mouse position    
            if (clientRect.X < window.LeftBound)
            {
                clientRect.X = window.LeftBound;
            }

            // Stores how many columns passed the availability and visibility filter.
            visibleItemCount = candidates.Count;

            return candidates;
        }

        /// <summary>
        /// Setup the color map properties of info window items.
        /// </summary>
        /// <param name="colorsMap">Map of colors.</param>
        public void SetColors(Color[] colorsMap)
        {
            if (colorsMap == null)
                return;

            foreach (var item in columns.Values)
            {
                // Each column gets its own copy of the colour array as a list.
                item.ValueColors = colorsMap.ToList();
            }
        }
        
        private void ApplyFont()
        {
            if (columns == null)
                return;
            
            foreach (var key in columns.Keys)
            {
                columns[key].Font = font;
            }

            // Line height is the font height plus 8 px of spacing.
            lineHeight = font.Height + 8;
        }

        /// <summary>
        /// Update window.
        /// </summary>
        public void Rebuild()
        {
            // Visibility and colours are saved by key so that they survive the rebuild; new keys
            // get defaults, and keys the provider no longer returns are dropped.
            Dictionary<string, bool> visibilityMap = new Dictionary<string, bool>();
            Dictionary<string, List<Color>> colorsMap = new Dictionary<string, List<Color>>();
            foreach (var key in columns.Keys)
            {
                visibilityMap.Add(key, columns[key].IsVisible);
                colorsMap.Add(key, columns[key].ValueColors);
            }

            columns = new Dictionary<string, MultiLineItem>();
            // Requires a live provider, so this must run before Dispose.
            foreach (var key in dataProvider.GetItemKeys())
            {
                if (!columns.ContainsKey(key))
                {
                    var value = new MultiLineItem();
                    value.ValueBrush = Color.LightBlue;
                    if (visibilityMap.ContainsKey(key))
                    {
                        value.IsVisible = visibilityMap[key];
                    }
                    if (colorsMap.ContainsKey(key))
                    {
                        value.ValueColors = colorsMap[key];
                    }

                    columns.Add(key, value);
                }
            }

            // New items need the current font, line height and localized labels, which the
            // constructor and this loop do not set.
            ApplyFont();
            Localize();
        }

        #region Fields

        protected internal Font boldFont;
        /// <summary>
        /// When true, UpdateData reads UnderlyingValue instead of the cursor position.
        /// </summary>
        protected internal bool isPinned;
        /// <summary>
        /// Total column width computed in UpdateClientRect; it is also the undocked width and the
        /// bottom-dock label width.
        /// </summary>
        protected internal int itemsWidth;
        /// <summary>
        /// Height of one text line; it drives both row spacing and window height.
        /// </summary>
        protected internal int lineHeight;
        protected internal int visibleItemCount;

        #endregion

        #region Fields

        protected internal DockMode dockMode;

        #endregion

        #region Fields

        protected internal Font font;

        #endregion
    }
}
