/*
 * Shows a colour scale as a row of clickable cells, with a multiplier combo box at its right edge,
 * drawn through an off-screen back buffer. Clicks, the ApplySelection command and the combo all
 * change the intervals held by the ColorScale and then mark the buffer for redraw. The buffer
 * calls RedrawGraphics to paint the cells into its bitmap and RefreshDoubleBufferInternal to
 * repaint, and OnPaint copies that bitmap to the screen. LayoutIntervals sets the cell width and
 * start that GetInterval uses for both drawing and hit testing, so it must run after any change of
 * size or interval count.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using static com.TalnoNor.Trading.util.Utils;
using System.Drawing.Drawing2D;
using Core2;
using Controls2;
using Resources;
using App.Shared;
using GdiNative = Assets.NativeGdi;

namespace GradationScale
{
    // The view settings (the heatmap's colours, fonts and labels): the heatmap's own settings, as its settings holder hands them out.
    using ChartSettings = Heatmap2.HeatmapSettings;
    // The back buffer's registry and copy helpers, as in the instrument trees (the bare name is also a namespace).
    using JalleTor = Core2.ChartHostRegistry;
    // A cell of the colour scale.
    using TimeInterval = GradationScale.ColorScaleInterval;

    [ScreenName("GradationScaleControl")]
    class GradationScaleControl : Control, ILocalizable, IThemeable, CellBase, ICommandHandler<HeatMapGradationScaleExecutorCommand>, IChartQuantityHost
    {
        /// <summary>
        /// Raised only from the multiplier handler, and only when the width the cells and combo
        /// need differs from the current MinimumSize width.
        /// </summary>
        public event Action ScaleMinimumSizeChanged;
        public string Guid { get { return guid; } }

        /// <summary>
        /// Order matters here: the buffer must exist before RefreshStyle calls its ThemeChanged.
        /// Settings must be set before RefreshStyle reads the font colour. The manager must be set
        /// before SelectedIndex is assigned, because that assignment fires the multiplier handler.
        /// </summary>
        public GradationScaleControl(ColorScale partialIntervalManager, ChartSettings settings)
        {
            guid = GuidFactory.NewGuid();
            MouseLocation = Point.Empty;
            Name = "GradationScaleControl";
            DoubleBuffered = true;
            buffer = new ChartPanelHost(this);
            buffer.PaintCallback = RedrawGraphics;
            buffer.RefreshCallback = RefreshDoubleBufferInternal;

            // Registers the buffer with the host registry; DisposeLoadable unregisters it.
            ChartPanelHost.Register(buffer);

            InitializeComponents();

            multiplierCombobox = new AdvancedComboBox();
            multiplierCombobox.Size = new Size(64, 25);
            multiplierCombobox.Location = new Point(0, 0);
            multiplierCombobox.DropDownStyle = ComboBoxStyle.DropDownList;
            multiplierCombobox.Items.AddRange(new List<ComboItem>() {
                new ComboItem("x0.1", 0.1),
                new ComboItem("x0.2", 0.2),
                new ComboItem("x0.25", 0.25),
                new ComboItem("x0.5", 0.5),
                new ComboItem("x1", 1d),
                new ComboItem("x2", 2d),
                new ComboItem("x3", 3d),
                new ComboItem("x5", 5d),
                new ComboItem("x10", 10d)
            }.ToArray());
            multiplierCombobox.SelectedIndexChanged += multiplierCombobox_SelectedIndexChanged;
            Controls.Add(multiplierCombobox);

            textFormat = new StringFormat();
            textFormat.Alignment = StringAlignment.Center;
            textFormat.LineAlignment = StringAlignment.Center;
            partialManager = partialIntervalManager;
            this.settings = settings;
            RefreshStyle();
            // Index 4 is "x1", so the scale starts at multiplier 1 and the handler lays out the
            // cells at once.
            multiplierCombobox.SelectedIndex = 4;
        }
        /// <summary>
        /// Items whose value is not a double are ignored. Otherwise the new multiplier rebuilds the
        /// interval parts and switches every interval on before the control is resized and laid out
        /// again.
        /// </summary>
        private void multiplierCombobox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            double multiplier;
            if ((multiplierCombobox.SelectedItem as ComboItem)?.value is double value)
            {
                multiplier = value;
                partialManager.SetIntervalMultiplier(multiplier);
                partialManager.UpdateIntervalParts();
                foreach (var interval in partialManager)
                {
                    interval.Change(true);
                }
                partialManager.SetIntervalOff();
                // Worked example: widest label 30 px gives 38 per cell. With 5 cells and a 64 px
                // combo this is 6 + 190 + 8 + 64 = 268.
                int controlWidth = 6 + MaximumSymbolWidth() * partialManager.Count() + 2 * (partialManager.Count() - 1) + multiplierCombobox.Width;
                if (MinimumSize.Width != controlWidth)
                {
                    MinimumSize = new Size(controlWidth, MinimumSize.Height);
                    ScaleMinimumSizeChanged?.Invoke();
                }
                LayoutIntervals();
                buffer.NeedsRedraw = true;
            }
        }
        /// <summary>
        /// Widest label in the current font plus 8 px of padding. It needs at least one interval,
        /// since Max over an empty sequence throws.
        /// </summary>
        private int MaximumSymbolWidth()
        {
            return partialManager.Max(i => TextRenderer.MeasureText(i.GetText(), textFont).Width) + 8;
        }
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            // Hit testing uses the same rectangles as drawing. A click outside every cell toggles
            // nothing, but SetIntervalOff still runs.
            TimeInterval changedInterval = partialManager.FirstOrDefault(interval => GetInterval(interval).Contains(e.Location));
            if (changedInterval != null)
                changedInterval.Change(!changedInterval.IsOn());
            partialManager.SetIntervalOff();

            buffer.NeedsRedraw = true;
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            MouseLocation = e.Location;
            buffer.NeedsRedraw = true;
        }
        protected override void OnMouseLeave(System.EventArgs e)
        {
            base.OnMouseLeave(e);
            MouseLocation = Point.Empty;
            buffer.NeedsRedraw = true;
        }
        /// <summary>
        /// Copies the back buffer's bitmap onto the window through a temporary memory DC, limited
        /// to the size last seen in OnResize. Any failure is swallowed, so a frame is just skipped.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            base.OnPaint(e);
            try
            {
                var g = e.Graphics;
                var gr = g.GetHdc();
                var hBitmap = JalleTor.CreateCompatibleDC(gr);
                GdiNative.SelectObject(hBitmap, buffer.BitmapHandle);
                JalleTor.BitBlt(gr, 0, 0, currentWidth, currentHeight, hBitmap, 0, 0, JalleTor.TernaryRasterOperations.SRCCOPY);
                JalleTor.DeleteDC(hBitmap);
                g.ReleaseHdc(gr);
            }
            catch { }
        }
        /// <summary>
        /// The buffer's paint callback; it repaints every cell from scratch onto the back colour.
        /// </summary>
        private void RedrawGraphics(Graphics gr)
        {
            try
            {
                gr.Clear(BackColor);

                foreach (var interval in partialManager)
                {
                    DrawInterval(interval, gr);
                }
            }
            catch { }

        }
        private void DrawInterval(TimeInterval interval, Graphics gr)
        {
            var intervalRect = GetInterval(interval);

            string intervalName = interval.GetText();

            // Off cells use the theme's inactive colour, which is set only in ThemeChanged.
            gr.FillRectangle(interval.IsOn() ? BrushFactory.CreateSolidBrush(interval.Color) : BrushFactory.CreateSolidBrush(intervalInactiveColor), intervalRect);
            gr.DrawString(intervalName, textFont, textBrush, intervalRect, textFormat);

            // Point.Empty marks "no pointer", so a pointer at exactly 0,0 gets no hover highlight.
            if (MouseLocation != Point.Empty && intervalRect.Contains(MouseLocation))
            {
                // For a 44 by 25 cell, the top gradient is 44 by 12 and the left one is 14 by 25.
                // Both fade from the window colour at alpha 100 to transparent.
                var verticalGradientRect = new Rectangle(intervalRect.X, intervalRect.Y, intervalRect.Width, intervalRect.Height / 2);
                var horisontalGradientRect = new Rectangle(intervalRect.X, intervalRect.Y, intervalRect.Width / 3, intervalRect.Height);

                var baseClr = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
                var highlightColor = Color.FromArgb(100, baseClr);
                using (var brush = new LinearGradientBrush(verticalGradientRect, highlightColor, Color.Transparent, LinearGradientMode.Vertical))
                {
                    gr.FillRectangle(brush, verticalGradientRect);
                }

                using (var brush = new LinearGradientBrush(horisontalGradientRect, highlightColor, Color.Transparent, LinearGradientMode.Horizontal))
                {
                    gr.FillRectangle(brush, horisontalGradientRect);
                }
            }
        }
        protected override void OnHandleCreated(System.EventArgs e)
        {
            base.OnHandleCreated(e);
            // The cells are drawn on a redraw asked while the scale has its window (the host drops one asked before): a
            // scale laid out before it had one (a tab behind another at a start) asks for it here.
            buffer.NeedsRedraw = true;
        }
        protected override void OnResize(System.EventArgs e)
        {
            try
            {
                currentWidth = Width;
                currentHeight = Height;
                // A zero width or height, such as when minimized, leaves the buffer at its old
                // size, but the cells are still laid out.
                if (currentWidth > 0 && currentHeight > 0)
                {
                    buffer.SetSize(currentWidth, currentHeight);
                    buffer.NeedsRedraw = true;
                }
                LayoutIntervals();
                base.OnResize(e);
            }
            catch { }
        }
        /// <summary>
        /// Spreads the width left of the combo over the cells, but never below the widest label.
        /// Example: Width 300, 5 cells, 64 px combo gives (300 - 6 - 8 - 64) / 5 = 44. The block is
        /// then 46 * 5 = 230 and the combo sits at 236, so symbolStart = max(236 - 6 - 230, 0) = 0.
        /// </summary>
        public void LayoutIntervals()
        {
            int intervalWidth = (Width - 6 - 2 * (partialManager.Count() - 1) - multiplierCombobox.Width) / partialManager.Count();
            symbolWidth = Math.Max(intervalWidth, MaximumSymbolWidth());
            int newminWidth = (symbolWidth + 2) * partialManager.Count();
            multiplierCombobox.Location = new Point(Width - multiplierCombobox.Width, 0);
            symbolStart = Math.Max(multiplierCombobox.Left - 6 - newminWidth, 0);
        }
        /// <summary>
        /// The buffer's refresh callback, which may come from another thread. It is marshalled to
        /// the UI thread before Refresh, and dropped while the window does not exist.
        /// </summary>
        private void RefreshDoubleBufferInternal()
        {
            if (!Created)
                return;
            if (InvokeRequired)
            {
                BeginInvoke(new RefreshHandler(RefreshDoubleBufferInternal));
                return;
            }
            Refresh();
        }
        string guid;
        Font textFont;
        Brush textBrush;
        StringFormat textFormat;
        Color intervalInactiveColor;
        /// <summary>
        /// symbolWidth and symbolStart are written only by LayoutIntervals and read by GetInterval.
        /// </summary>
        int symbolWidth;
        int symbolStart;
        int currentWidth;
        int currentHeight;
        ChartPanelHost buffer;
        AdvancedComboBox multiplierCombobox;
        IContainer components;
        ColorScale partialManager;
        ChartSettings settings;
        Point MouseLocation;
        /// <summary>
        /// Unregisters before disposing so the registry no longer holds the buffer; errors are
        /// swallowed.
        /// </summary>
        private void DisposeLoadable()
        {
            try
            {
                ChartPanelHost.Unregister(buffer);
                if (buffer != null)
                    buffer.Dispose();
            }
            catch { }
        }

        /// <summary>
        /// Swaps the text brush for one in the settings' symbol font colour, disposing the old
        /// brush first.
        /// </summary>
        public void RefreshStyle()
        {
            buffer.ThemeChanged();
            textFont = AppContext2.Instance.GetFonts().GetFont();
            textBrush?.Dispose();
            textBrush = new SolidBrush(settings.SymbolLevelFontColor);
            buffer.NeedsRedraw = true;
        }

        public void Localize()
        {
            // The combo's tooltip text in the current language (the program's tooltips).
            TooltipTypes.ToolTipR.Instance().AddTooltip(multiplierCombobox, Charting.Localization2.Translate("panel.Heatmap.GradationScale.Multiplier.Tooltip"));
        }

        /// <summary>
        /// Reads the inactive cell colour before RefreshStyle asks for the redraw that uses it.
        /// </summary>
        public void ThemeChanged()
        {
            intervalInactiveColor = AppContext2.Instance.ThemeColors.Colors.HeatmapGradationScale_IntervalInactiveColor;
            RefreshStyle();
        }

        public void ProcessCommand(HeatMapGradationScaleExecutorCommand command, params object[] parameters)
        {
            // The executor's one command (ApplySelection): toggle the selection of the interval at
            // the given index.
            if (command == HeatMapGradationScaleExecutorCommand.ApplySelection)
            {
                int intervalIndex;
                // Missing or non-int parameters end the command without a redraw.
                if (parameters.Length == 0 || (!(parameters[0] is int intParam)))
                    return;

                intervalIndex = intParam;

                // An index outside 0 to Count - 1 matches no cell, so nothing toggles, though
                // SetIntervalOff and the redraw still run.
                for (int i = 0; i < partialManager.Count(); ++i)
                {
                    if (i == intervalIndex)
                    {
                        var interval = partialManager.GetInterval(i);
                        interval.Change(!interval.IsOn());
                    }
                }
                partialManager.SetIntervalOff();
                buffer.NeedsRedraw = true;
            }
        }

        /// <summary>
        /// A name that does not parse to the enum is ignored.
        /// </summary>
        public void ProcessCommand(string command, params object[] parameters)
        {
            if (Enum.TryParse(command, out HeatMapGradationScaleExecutorCommand cmd))
            {
                ProcessCommand(cmd, parameters);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components is created in the constructor, so an explicit dispose also releases the
            // buffer and text brush.
            if (disposing && (components != null))
            {
                components.Dispose();
                DisposeLoadable();
                textBrush?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponents()
        {
            components = new System.ComponentModel.Container();
        }

        /// <summary>
        /// A new list each call: adding to it or removing from it does not change the scale, but
        /// its items are the scale's own intervals.
        /// </summary>
        public List<TimeInterval> GetIntervals()
        {
            return partialManager.ToList();
        }
        /// <summary>
        /// Walks the intervals from symbolStart, stepping symbolWidth + 2 with a fixed height of
        /// 25. An interval not matched with == gets Rectangle.Empty, which contains no point.
        /// </summary>
        private Rectangle GetInterval(TimeInterval interval)
        {
            Point intervalOriginPoint = new Point(symbolStart, 0);
            Size intervalSize = new Size(symbolWidth, 25);
            foreach (var i in partialManager)
            {
                if (i == interval)
                    return new Rectangle(intervalOriginPoint, intervalSize);
                intervalOriginPoint = new Point(intervalOriginPoint.X + symbolWidth + 2, intervalOriginPoint.Y);
            }
            return Rectangle.Empty;
        }
    }
}
