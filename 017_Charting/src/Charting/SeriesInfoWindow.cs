/*
 * Lists the asset returns recorded for one bar's date, one row per asset with its name and a
 * percent value on a rounded panel in that asset's legend colour. SetSeries supplies the
 * date-keyed returns and the legend brushes. UpdateData picks the date from the bar under the
 * mouse, or from the last bar when IsLast is set. GetCandidatesToDraw then builds the rows for
 * that date, and DrawItemValue paints each value. There is no context menu, and the short-mode
 * option is removed from the visibility settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using com.TalnoNor.Trading.util;
using Common;
using ChartStyles;
using Instruments;
using AppHost;
using AdvancedCharts;
// The returns the box lists per date (an asset and its return) and the legend's keys (the assets).
using InstrumentInfo = Charting.AssetReturnPoint;
using InstrumentDefinition = Trading.Orders.IInstrument;
using TextFormats = Localization.TextFormats;

namespace Charting
{
    using AppContext2 = AppHost.AppContext2;
    partial class SeriesInfoWindow : DataBoxWindow
    {
        private Dictionary<DateTime, List<InstrumentInfo>> seriesByDate;
        private Dictionary<InstrumentDefinition, Brush> legendBrushes;
        private DateTime currentDate;
        private StringFormat valueStringFormat;

        #region Конструкторы

        public SeriesInfoWindow(ChartWindow window) : base(window)
        {
            lastDataType = ItemGroup.None;
            valueStringFormat = (StringFormat)TextFormats.CenterCenter.Clone();
        }
        #endregion

        #region Методы
        protected override void UpdateData(object obj)
        {
            DrawParams mouseEventArgsWrap = obj as DrawParams;
            if (mouseEventArgsWrap != null)
            {
                ChartSeries2 ser = mouseEventArgsWrap.SeriesRenderer.Series as ChartSeries2;
                if (ser != null)
                {
                    // Starts at the last bar; when IsLast is false, the index comes from the
                    // mouse-down X converted to chart time.
                    int nItem = ser.Count - 1;
                    if (!IsLast)
                    {
                        nItem = (int)ser.TimeToIndex(TimeConverter.ToDecimal(mouseDownLocation.X), null);
                    }
                    decimal barStart = Decimal.Zero;
                    decimal barEnd = Decimal.Zero;

                    // The bar's start is read before the range check.
                    ser.GetBarBounds(nItem, ref barStart, ref barEnd);
                    // currentDate changes only for an index in range, so a position off the series
                    // keeps the previous date.
                    if (nItem >= 0 && nItem < ser.Count)
                        currentDate = DateTime.FromBinary((long)barStart);
                }
            }
        }

        protected override List<InfoWindowItem> GetCandidatesToDraw()
        {
            List<InfoWindowItem> chartInfoSamples = new List<InfoWindowItem>();

            // The dictionary is matched on the exact bar start, so a date with no key, or no
            // SetSeries call yet, yields an empty list.
            if (seriesByDate != null && seriesByDate.TryGetValue(currentDate, out var list))
            {
                foreach (var item in list)
                {
                    var chartInfoSample = new InfoWindowItem
                    {
                        Label = item.Asset?.DisplayName ?? Localization2.Translate("general.N_A"),
                        Value = AssetReturnsRenderer.FormatPercent(item.Return),
                        Font = AppContext2.GetInstance().FontList.GetAppFont()
                    };
                    // Rows whose asset has no legend brush keep the default value foreground.
                    if (legendBrushes.TryGetValue(item.Asset, out var foregroundBrush))
                    {
                        // Works with solid brush only
                        chartInfoSample.valueForeground = (SolidBrush) foregroundBrush;
                    }
                    chartInfoSamples.Add(chartInfoSample);
                }
            }
            return chartInfoSamples;
        }

        protected override void DrawItemValue(Graphics gr, InfoWindowItem item, ref int curX, ref int curY, 
            int xCached, Rectangle rect)
        {
            // The fixed sample "-000.00%" is measured so every value box has the same width
            // whatever the actual number. Four pixels of padding are then added.
            var valueSize = gr
                .MeasureString("-000.00%", item.Font, rect.Size, valueStringFormat).ToSize();
            valueSize.Width += 4;

            Rectangle valueRect = new Rectangle(rect.Location, valueSize);
            App.Runtime.ThemeManager.DrawRoundedPanelCorners(gr, valueRect, 7, 
                null, item.valueForeground, Color.Empty, null, false, null, null, false, false);

            // The value text is painted with a grey derived from the panel's own colour.
            using (SolidBrush blackShadowBrush = new SolidBrush(Utils.ToGrayscale(item.valueForeground.Color, true)))
            {
                gr.DrawString(item.Value, item.Font, blackShadowBrush, valueRect, valueStringFormat);
            }

            // curX is advanced and then put back to xCached, so each value ends its row. The next
            // item starts at the cached X, one tableCellSize lower.
            curX += item.ValueWidth;
            curY += tableCellSize;
            curX = xCached;
        }

        /// <summary>
        /// An empty list leaves this window with no view properties.
        /// </summary>
        protected override System.Collections.ArrayList GetViewProperties(string group, string separatorGroup = null)
        {
            return new System.Collections.ArrayList();
        }

        protected override System.Collections.ArrayList GetVisibilityProperties(string group, string separatorGroup = null)
        {
            System.Collections.ArrayList arrayList = base.GetVisibilityProperties(group, separatorGroup);
            // remove shortMode
            var shortMode = PropertyItem.Find(arrayList, "chart.infoWindow.shortMode");
            if(shortMode != null)
                arrayList.Remove(shortMode);
            return arrayList;
        }

        /// <summary>
        /// Returning null means no context menu is shown for this window.
        /// </summary>
        public override ContextMenuStrip GetContextMenu(MouseEventArgs e, AdvancedChartBase chart)
        {
            return null;
        }

        /// <summary>
        /// Both dictionaries are kept as references, so later changes made by the caller show on
        /// the next draw.
        /// </summary>
        internal void SetSeries(Dictionary<DateTime, List<InstrumentInfo>> series, Dictionary<InstrumentDefinition, Brush> legend)
        {
            seriesByDate = series;
            legendBrushes = legend;
        }
        #endregion

        #region Fields

        public bool IsLast { get; set; }
        protected internal int tableCellSize;

        #endregion
    }
}
