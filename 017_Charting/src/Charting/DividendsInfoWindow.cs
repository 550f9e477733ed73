/*
 * Marks dividend ex-dates under the matching chart bars and shows their details in a panel when an
 * icon is clicked. Setting Series or Visible runs StartLoading, whose LoadDividendsAsync queries
 * records for the current instrument over the series' time span and groups them by ex-date ticks
 * in bkb. Draw waits until that task completes. Mouse handlers only record points, bjw for hover
 * and bjx for a click that one Draw consumes, while bka keeps the selected bar open across
 * redraws. ThemeChanged and Localize supply the pens, brushes and strings used in drawing.
 */
using __n162bae62d219b375fa2ecb22;
using AppHost;
using __n63a4027e11aeab4498d90b82;
using com.TalnoNor.Trading;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
// The dividend entries of the instrument (what the data cache's dividends query returns).
using DividendsItem = App.Calendar.DividendCalendarEntry;

namespace Charting
{
    internal partial class DividendsInfoWindow : ChartIndicatorBase
    {
        public override ChartSeries Series
        {
            get
            {
                return base.Series;
            }
            set
            {
                base.Series = value;
                StartLoading();
            }
        }

        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                base.Visible = value;
                StartLoading();
            }
        }

        public override ArrayList Properties
        {
            get
            {
                ArrayList properties = base.Properties;
                // Visibility is saved as a hidden property under the key that callBack reads back.
                ChartStyles.PropertyItem item = new ChartStyles.PropertyItem("IsVisibleDividendsInfoWindow", Visible, 4, "property.hidden");
                properties.Add(item);
                return properties;
            }
        }

        public DividendsInfoWindow(AdvancedChartControl advancedChart, UserSession multiDataCache)
        {
            bkb = new ConcurrentDictionary<long, List<DividendsItem>>();
            bkd = new CancellationTokenSource();
            bjz = advancedChart;
            bjy = multiDataCache;
            // The shared formats are cloned so that the no-wrap and ellipsis settings given to bjn
            // do not alter Localization's instances.
            bjm = (Localization.TextFormats.CenterCenter.Clone() as StringFormat);
            bjn = (Localization.TextFormats.LeftCenter.Clone() as StringFormat);
            bjn.FormatFlags = StringFormatFlags.NoWrap;
            bjn.Trimming = StringTrimming.EllipsisCharacter;
            // This goes through the Visible setter, and StartLoading does nothing while the window
            // is hidden.
            Visible = false;
        }

        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            if (!Visible)
            {
                return;
            }
            // While a load is running, bkb may still be filling, so nothing is drawn until the
            // load completes.
            if (bkc != null && !bkc.IsCompleted)
            {
                return;
            }
            if (bkb.Count == 0)
            {
                // With no dividends there is no selection, so the remembered bar time and any
                // pending click are cleared.
                bka = 0L;
                bjx = Point.Empty;
                return;
            }
            ChartSeries2 series = (ChartSeries2)(object)Series;
            Rectangle clientRectangle = window.ClientRectangle;
            bool noneSelected = true;
            foreach (KeyValuePair<long, List<DividendsItem>> entry in bkb)
            {
                // FindIndexAt returns -1 for an ex-date that matches no bar, and such entries are
                // skipped.
                int barIndex = series.FindIndexAt(entry.Key);
                if (barIndex == -1)
                {
                    continue;
                }
                // The on-screen bar is the one whose SourceIndex is one past the found index. A
                // bar that is not in series.ecb gets no icon.
                BarInfo bar = series.ecb.FirstOrDefault((BarInfo screenData) => screenData.SourceIndex == barIndex + 1);
                if (bar != null)
                {
                    int barWidth;
                    int barOffset;
                    AdvancedChartRenderer.CalculateBarMetrics(window, out barWidth, out barOffset);
                    // x is the bar centre. Example: x = 200 with a client bottom of 500 gives an
                    // icon at (191, 481, 18, 18), one pixel above the bottom edge.
                    int x = (int)(window.fie.TimeToPixel(bar.Time) + barWidth / 2 + barOffset);
                    Rectangle iconRectangle = new Rectangle(x - 9, clientRectangle.Bottom - 19, 18, 18);
                    bool isHovered = iconRectangle.Contains(bjw);
                    // A bar is selected if the pending click fell in its icon or, with no pending
                    // click, if its time equals bka. A click outside every icon therefore selects
                    // nothing and closes the panel.
                    bool isSelected = iconRectangle.Contains(bjx) || (bjx == Point.Empty && bka == bar.Time);
                    DrawIcon(gr, iconRectangle, clientRectangle, isHovered);
                    if (isSelected)
                    {
                        // The panel may use the space right of the icon centre, from the top of
                        // the client area down to the icon.
                        Rectangle infoWindowClientRectangle = new Rectangle(x, clientRectangle.Top, clientRectangle.Right - x, iconRectangle.Top - clientRectangle.Top);
                        bka = bar.Time;
                        DrawInfoWindow(gr, infoWindowClientRectangle, entry.Value);
                        noneSelected = false;
                    }
                }
            }
            if (noneSelected)
            {
                bka = 0L;
            }
            // The click is consumed here, so later redraws rely on bka alone.
            bjx = Point.Empty;
        }

        public override bool ProcessMouseMove(ChartHitMouseEventArgs e)
        {
            bjw = e.Location;
            return base.ProcessMouseMove(e);
        }

        public override bool ProcessMouseClick(ChartHitMouseEventArgs e)
        {
            // Only the point is stored; the selection is decided in Draw.
            bjx = e.Location;
            return base.ProcessMouseClick(e);
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            ThemeColors colors = ThemeManager.Instance.ActiveTheme.Colors;
            bju = ChartStyles.BrushFactory.CreatePen(colors.DividendsClendarPanel_Renderer_DividendsIconDefault);
            // bjv has the same colour as bju but is dashed, for the guide line from the chart top
            // down to the icon.
            bjv = ChartStyles.BrushFactory.CreatePen(colors.DividendsClendarPanel_Renderer_DividendsIconDefault);
            bjv.DashStyle = DashStyle.Dash;
            bjs = ChartStyles.BrushFactory.CreateSolidBrush(colors.DividendsClendarPanel_Renderer_DividendsIconDefault);
            bjt = ChartStyles.BrushFactory.CreateSolidBrush(colors.DividendsClendarPanel_Renderer_DividendsIconHover);
            bjr = ChartStyles.BrushFactory.CreateSolidBrush(colors.DividendsClendarPanel_Renderer_Background);
            bjo = ChartStyles.BrushFactory.CreateSolidBrush(colors.DividendsClendarPanel_Renderer_HeaderForeground);
            bjp = ChartStyles.BrushFactory.CreateSolidBrush(colors.DividendsClendarPanel_Renderer_ItemForeground);
            bjq = ChartStyles.BrushFactory.CreateSolidBrush(colors.DividendsClendarPanel_Renderer_ItemAmountForeground);
        }

        public override void Localize()
        {
            base.Localize();
            bjh = Localization2.Translate("panel.DividendsCalendar.AdvancedChartDividendsRenderer.D");
            bji = Localization2.Translate("panel.DividendsCalendar.DividendsTableItem.Dividends");
            bjj = Localization2.Translate("panel.DividendsCalendar.DividendsTableItem.EXDate");
            bjk = Localization2.Translate("panel.DividendsCalendar.AdvancedChartDividendsRenderer.Amount");
            bjl = Localization2.Translate("panel.DividendsCalendar.DividendsTableItem.PaymentDate");
        }

        public override void callBack(ArrayList v)
        {
            base.callBack(v);
            ChartStyles.PropertyItem property = ChartStyles.PropertyItem.Find(v, "IsVisibleDividendsInfoWindow");
            if (property != null)
            {
                object value = property.Value;
                if (value is bool flag)
                {
                    // The saved flag shows the window only if bjy allows FUNCTION_DIVIDENDS, and
                    // the Visible setter then starts loading.
                    Visible = (flag && bjy.IsFunctionAllowed("FUNCTION_DIVIDENDS"));
                }
            }
        }

        private void StartLoading()
        {
            if (Visible && Series != null)
            {
                // A load that is still running is cancelled and its token source replaced, so it
                // adds no records once the new load has begun.
                if (bkc != null && !bkc.IsCompleted)
                {
                    bkd.Cancel();
                    bkd.Dispose();
                    bkd = new CancellationTokenSource();
                }
                bkc = LoadDividendsAsync(bkd.Token);
            }
        }

        private async Task<List<DividendsItem>> LoadDividendsAsync(CancellationToken cancellationToken)
        {
            // Earlier results are dropped at the start, so Draw sees only the current load.
            bkb.Clear();
            // The range runs from the first bar's time to the last bar's time, both taken as
            // ticks.
            DateTime from = new DateTime(Series.GetTimeExact(0, 0));
            DateTime to = new DateTime(Series.GetTimeExact(Series.Count - 1, 0));
            // The query runs on the thread pool. long.Parse throws for a TradableId that is not a
            // whole number, and that faults the task.
            App.Requests.DividendsResult data = await Task.Run(() => bjy.DCache.NotificationCache.GetDividends(from, to, long.Parse(bjz.CurrentInstrument.TradableId)));
            if (!cancellationToken.IsCancellationRequested && data.Success)
            {
                foreach (DividendsItem current in data.Records)
                {
                    // Records sharing an ex-date land in one list, so two records dated the same
                    // day give one key holding two items.
                    bkb.GetOrAdd(current.ExDate.Ticks, new List<DividendsItem>()).Add(current);
                }
                // The task's value is an empty list in both branches. Draw only checks bkc for
                // completion and reads bkb.
                return await Task.FromResult(new List<DividendsItem>());
            }
            return await Task.FromResult(new List<DividendsItem>());
        }

        private void DrawIcon(Graphics gr, Rectangle iconRectangle, Rectangle clientRectangle, bool isHovered)
        {
            // Draws a rounded outline with a corner radius of 7, using bju.
            ThemeManager.DrawRoundedPanelCorners(gr, iconRectangle, 7, null, null, Color.Empty, bju, showOutLine: false, null, null, leftScip: false, rightScip: false);
            if (isHovered)
            {
                // The hover fill is inset one pixel so the outline stays visible, and the
                // inflation is undone before the text is drawn.
                iconRectangle.Inflate(-1, -1);
                gr.FillRectangle(bjs, iconRectangle);
                iconRectangle.Inflate(1, 1);
            }
            // The text rectangle is raised one pixel. The rectangle is a copy, so the caller's
            // icon is unaffected.
            iconRectangle.Y--;
            Font font = AppHost.AppContext2.GetInstance().FontList.GetLabelFont();
            Brush brush = isHovered ? bjt : bjs;
            gr.DrawString(bjh, font, brush, iconRectangle, bjm);
            int lineX = iconRectangle.X + iconRectangle.Width / 2;
            // A dashed guide runs from the top of the chart down to the icon's top edge, at its
            // centre.
            gr.DrawLine(bjv, lineX, clientRectangle.Top, lineX, iconRectangle.Top);
        }

        private void DrawInfoWindow(Graphics gr, Rectangle infoWindowClientRectangle, List<DividendsItem> dividendsItems)
        {
            if (dividendsItems.Count == 0)
            {
                return;
            }
            // At least 67 pixels are needed: a 20-pixel header plus one 47-pixel row.
            if (infoWindowClientRectangle.Height < 67)
            {
                return;
            }
            // Layout uses 163x47 cells. Example: a 400x200 area with 5 items gives maxRows 3,
            // maxColumns 2, rows 3 and columns 2, so all 5 items are drawn, the width is 326 and
            // the header sits 161 pixels above the bottom.
            int maxRows = Math.Max((infoWindowClientRectangle.Height - 20) / 47, 1);
            int maxColumns = Math.Max(infoWindowClientRectangle.Width / 163, 1);
            int rows = (dividendsItems.Count > maxRows) ? maxRows : dividendsItems.Count;
            int columns = Math.Min((int)Math.Ceiling((double)dividendsItems.Count / (double)maxRows), maxColumns);
            // Items beyond rows times columns are not drawn.
            int itemsCount = Math.Min(rows * columns, dividendsItems.Count);
            // The panel is anchored to the bottom of the area, so it sits just above the icon.
            int headerTop = infoWindowClientRectangle.Bottom - 20 - rows * 47;
            int width = Math.Min(infoWindowClientRectangle.Width, columns * 163);
            Rectangle headerRectangle = new Rectangle(infoWindowClientRectangle.X, headerTop, width, 20);
            Rectangle infoWindowRectangle = new Rectangle(headerRectangle.X, headerRectangle.Y, headerRectangle.Width, infoWindowClientRectangle.Bottom - headerRectangle.Y);
            DrawInfoWindowBackground(gr, infoWindowRectangle);
            DrawHeader(gr, headerRectangle);
            int itemX = headerRectangle.X;
            int itemY = headerRectangle.Bottom;
            for (int i = 0; i < itemsCount; i++)
            {
                Rectangle itemRectangle = new Rectangle(itemX, itemY, 163, 47);
                if (itemRectangle.Right > infoWindowClientRectangle.Right)
                {
                    // A cell past the area's right edge is narrowed to fit, which happens only
                    // when the area is less than 163 pixels wide.
                    itemRectangle.Width -= itemRectangle.Right - infoWindowClientRectangle.Right;
                }
                DrawDividendsItem(gr, itemRectangle, dividendsItems[i]);
                // Cells fill column by column: after every rows items, the next cell starts a new
                // column at the header's bottom.
                if ((i + 1) % rows == 0)
                {
                    itemX += 163;
                    itemY = headerRectangle.Bottom;
                }
                else
                {
                    itemY += 47;
                }
            }
        }

        private void DrawHeader(Graphics gr, Rectangle headerRectangle)
        {
            Font font = AppHost.AppContext2.GetInstance().FontList.GetValueFont();
            // The text is inset 6 pixels from the sides and pushed 6 pixels down within the
            // 20-pixel header.
            headerRectangle.Inflate(-6, 0);
            headerRectangle.Y += 6;
            headerRectangle.Height -= 6;
            gr.DrawString(bji, font, bjo, headerRectangle, bjn);
        }

        private void DrawDividendsItem(Graphics gr, Rectangle dividendsItemItemRectangle, DividendsItem dividendsItem)
        {
            Font font = AppHost.AppContext2.GetInstance().FontList.GetSmallFont();
            // Each cell holds three 12-pixel lines, with labels in the left half and values in the
            // right half: the ex-date, the amount in bjq's colour, and the payment date.
            dividendsItemItemRectangle.Inflate(-6, -6);
            int labelX = dividendsItemItemRectangle.X;
            int valueX = labelX + dividendsItemItemRectangle.Width / 2;
            int lineY = dividendsItemItemRectangle.Y;
            int width = dividendsItemItemRectangle.Width / 2;
            int lineHeight = 12;
            Rectangle layoutRectangle = new Rectangle(labelX, lineY, width, lineHeight);
            Rectangle layoutRectangle2 = new Rectangle(valueX, lineY, width, lineHeight);
            gr.DrawString(bjj, font, bjp, layoutRectangle, bjn);
            gr.DrawString(dividendsItem.ExDate.ToShortDateString(), font, bjp, layoutRectangle2, bjn);
            lineY += lineHeight;
            Rectangle layoutRectangle3 = new Rectangle(labelX, lineY, width, lineHeight);
            Rectangle layoutRectangle4 = new Rectangle(valueX, lineY, width, lineHeight);
            gr.DrawString(bjk, font, bjp, layoutRectangle3, bjn);
            gr.DrawString(DividendsItem.FormatAmount(dividendsItem.Amount, dividendsItem.Currency), font, bjq, layoutRectangle4, bjn);
            lineY += lineHeight;
            Rectangle layoutRectangle5 = new Rectangle(labelX, lineY, width, lineHeight);
            Rectangle layoutRectangle6 = new Rectangle(valueX, lineY, width, lineHeight);
            gr.DrawString(bjl, font, bjp, layoutRectangle5, bjn);
            gr.DrawString(dividendsItem.PaymentDate.ToShortDateString(), font, bjp, layoutRectangle6, bjn);
        }

        private void DrawInfoWindowBackground(Graphics gr, Rectangle infoWindowRectangle)
        {
            gr.FillRectangle(bjr, infoWindowRectangle);
            // A 3-pixel strip in the icon colour marks the left edge.
            Rectangle stripRectangle = new Rectangle(infoWindowRectangle.X, infoWindowRectangle.Y, 3, infoWindowRectangle.Height);
            gr.FillRectangle(bjs, stripRectangle);
            // DrawRectangle covers one pixel more than the width and height, so the rectangle is
            // shrunk to keep the border inside the filled area.
            infoWindowRectangle.Width--;
            infoWindowRectangle.Height--;
            gr.DrawRectangle(bju, infoWindowRectangle);
        }

        #region Fields

        protected internal string bjh;
        protected internal string bji;
        protected internal string bjj;
        protected internal string bjk;
        protected internal string bjl;
        protected internal StringFormat bjm;
        protected internal StringFormat bjn;
        protected internal SolidBrush bjo;
        protected internal SolidBrush bjp;
        protected internal SolidBrush bjq;
        protected internal SolidBrush bjr;
        protected internal SolidBrush bjs;
        protected internal SolidBrush bjt;
        /// <summary>
        /// Last mouse position, used for the hover test in Draw.
        /// </summary>
        protected internal Point bjw;
        /// <summary>
        /// Last click position; Point.Empty means no click is pending.
        /// </summary>
        protected internal Point bjx;
        protected internal AdvancedChartControl bjz;
        /// <summary>
        /// Time of the bar whose panel is open, or 0 when none is.
        /// </summary>
        protected internal long bka;
        /// <summary>
        /// The running or most recent load; Draw waits for it to complete.
        /// </summary>
        protected internal Task<List<DividendsItem>> bkc;
        /// <summary>
        /// Replaced each time a running load is cancelled.
        /// </summary>
        protected internal CancellationTokenSource bkd;

        #endregion
    }
}
