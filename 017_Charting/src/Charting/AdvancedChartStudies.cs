/*
 * Draws the plates a chart shows for indicators, overlays and its VWAP study: a name followed by
 * coloured value boxes and, on plates wider than 45 pixels, an edit or visibility button and a
 * close button. PlateBase keeps the theme brushes, pens, images, font and text format as static
 * members shared by all plates and refreshed in place when the theme changes. Its Draw lays out
 * and paints one plate, then stores the button hit rectangles and the measured width that Width
 * and the next layout use. Subclasses supply the name, value texts, line brushes and line count,
 * and tie Hover, Selected and Visible to their renderer or overlay.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Charting;

namespace Charting
{
    public abstract class PlateBase : IDisposable
    {

        /// <summary>Black or white, whichever reads better on the colour.</summary>
        protected static Color ContrastTextColor(Color back)
        {
            // Weighted brightness of the colour on a 0–255 scale, compared with 140. Example: Gray
            // (128, 128, 128) gives 128, so the text is white; Yellow (255, 255, 0) gives 225, so
            // it is black.
            return (back.R * 299 + back.G * 587 + back.B * 114) / 1000 > 140 ? Color.Black : Color.White;
        }

        #region Статические поля

        public static Font TextFont;

        public static StringFormat TextFormat;

        public static Image CloseImage;

        public static Image CloseHoverImage;

        public static Image EditImage;

        public static Image EditHoverImage;

        public static Image HiddenImage;

        public static Image HiddenHoverImage;

        public static SolidBrush DefaultBrush;

        public static SolidBrush HoverBrush;

        public static SolidBrush SelectedBrush;

        public static SolidBrush TextBrush;

        public static Pen SelectedPen;

        public static Pen SelectionHoverPen;

        /// <summary>
        /// Высота области одной studies
        /// </summary>
        private const int StudyAreaHeight = 45;

        /// <summary>
        /// Минимальная ширина studies
        /// </summary>
        protected const int MinWidth = 80;

        /// <summary>
        /// Максимальная ширина studies
        /// </summary>
        protected const int MaxWidth = 480;

        #endregion

        #region Статические функции

        static PlateBase()
        {
            // The brushes and pens are created once here; later theme changes only recolour these
            // same objects, so every plate keeps drawing with the current colours.
            DefaultBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Chart_DefaultPlateColor);
            HoverBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Chart_HoverPlateColor);
            SelectedBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Chart_SelectedPlateColor);
            TextBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Button_Standard_ForegroundDefaultColor);
            SelectedPen = new Pen(ThemeManager.Instance.ActiveTheme.Colors.Chart_SelectedPlateColor);
            SelectionHoverPen = new Pen(ThemeManager.Instance.ActiveTheme.Colors.Chart_SelectionHoverPlateColor);
            // A clone, so the ellipsis trimming and no-wrap flags set below do not change the
            // shared LeftCenter format.
            TextFormat = (StringFormat)Localization.TextFormats.LeftCenter.Clone();
            TextFormat.Trimming = StringTrimming.EllipsisCharacter;
            TextFormat.FormatFlags = StringFormatFlags.NoWrap;
            // Loads the font and images before any plate is drawn, then registers the same method
            // so a theme change reloads them.
            OnTQSchemeChanged();
            ThemeManager.Instance.AddBaseThemeHandler(OnTQSchemeChanged, false);
        }

        private static void OnTQSchemeChanged()
        {
            TextFont = AppHost.AppContext2.GetInstance().FontList.GetDefaultFont();
            CloseImage = ThemeManager.Instance.ActiveTheme.GetBitmap("h_chart.advanced_chart.14x14_chart_plate_close_default.png", false);
            CloseHoverImage = ThemeManager.Instance.ActiveTheme.GetBitmap("h_chart.advanced_chart.14x14_chart_plate_close_hover.png", false);
            EditImage = ThemeManager.Instance.ActiveTheme.GetBitmap("h_chart.advanced_chart.14x14_chart_plate_edit_default.png", false);
            EditHoverImage = ThemeManager.Instance.ActiveTheme.GetBitmap("h_chart.advanced_chart.14x14_chart_plate_edit_hover.png", false);
            HiddenImage = ThemeManager.Instance.ActiveTheme.GetBitmap("h_chart.advanced_chart.chart_plate_visibility_none_default.png", false);
            HiddenHoverImage = ThemeManager.Instance.ActiveTheme.GetBitmap("h_chart.advanced_chart.chart_plate_visibility_none_hover.png", false);

            // Existing brush and pen objects get new colours rather than being replaced, so
            // references held elsewhere stay valid.
            HoverBrush.Color = ThemeManager.Instance.ActiveTheme.Colors.Chart_HoverPlateColor;
            SelectedBrush.Color = ThemeManager.Instance.ActiveTheme.Colors.Chart_SelectedPlateColor;
            TextBrush.Color = ThemeManager.Instance.ActiveTheme.Colors.Button_Standard_ForegroundDefaultColor;
            SelectedPen.Color = ThemeManager.Instance.ActiveTheme.Colors.Chart_SelectedPlateColor;
            SelectionHoverPen.Color = ThemeManager.Instance.ActiveTheme.Colors.Chart_SelectionHoverPlateColor;
            DefaultBrush.Color = ThemeManager.Instance.ActiveTheme.Colors.Chart_DefaultPlateColor;
        }

        #endregion

        #region Поля

        public Rectangle Bounds;
        public Rectangle CloseButtonBounds;
        public Rectangle TextBounds;
        public Rectangle EditButtonBounds;
        public Rectangle VisibilityButtonBounds;

        private bool hover;
        private bool selectionHover;
        private bool selected;
        private bool visible;

        public bool CanDraw;
        protected int contentWidth;
        private int maxValuesWidth;
        private int cachedWidth;
        #endregion

        #region Виртуальные свойства

        /// <summary>
        /// Плашка находится в фокусе
        /// </summary>
        public virtual bool Hover
        {
            get { return hover; }
            set { hover = value; }
        }

        /// <summary>
        /// Плашка выделена на графике
        /// </summary>
        public virtual bool SelectionHover
        {
            get { return selectionHover; }
            set { selectionHover = value; }
        }

        /// <summary>
        /// Плашка выделена в списке плашек
        /// </summary>
        public virtual bool Selected
        {
            get { return selected; }
            set { selected = value; }
        }

        /// <summary>
        /// Индикация включена или нет
        /// </summary>
        public virtual bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        public virtual int Width
        {
            get
            {
                // Clamped to [MinWidth, MaxWidth]: a content width of 50 gives 80, one of 600
                // gives 480. cachedWidth only grows here, so between resets the plate never
                // narrows while its values change.
                int width = Math.Max(contentWidth, MinWidth);
                width = Math.Min(width, MaxWidth);
                if (cachedWidth < width)
                    cachedWidth = width;
                return cachedWidth;
            }
        }
        #endregion

        #region Абстрактные методы
        /// <summary>
        /// Имя Study-и
        /// </summary>
        /// <returns>Имя Study-и</returns>
        public abstract string getTextName();

        /// <summary>
        /// Текст значения Study-и
        /// </summary>
        /// <param name="lastMouseHoverBarIndex">Индекс под курсором</param>
        /// <param name="lineNumber">Номер линии</param>
        /// <param name="seriesSettings"></param>
        /// <returns>Текст значения Study-и</returns>
        public abstract string getTextValue(int lastMouseHoverBarIndex, int lineNumber,  ChartSettings seriesSettings = null);

        /// <summary>
        /// Кисть для текста линии
        /// </summary>
        /// <param name="lineNumber">Номер линии</param>
        public abstract Brush getBrush(int lineNumber);

        /// <summary>
        /// Количество линий в выводимом тексте
        /// </summary>
        public abstract int getLinesCount();

        public abstract void Dispose();

        public void ResetLayout()
        {
            // Zeroing both makes the next Draw measure from scratch, so a plate can shrink after
            // its text gets shorter.
            maxValuesWidth = 0;
            contentWidth = 0;
        }

        #endregion

        #region Функции

        public virtual void Draw(
            Graphics gr,
            ChartWindow window,
            ChartSeries2 cashItemSeries,
            int lastMouseHoverBarIndex,
            Point lastMouseMovePt)
        {
            // Nothing is painted or measured until a layout has assigned Bounds and CanDraw is
            // set.
            if (Bounds == Rectangle.Empty || !CanDraw)
                return;

            // top accumulates the content width rather than a vertical position: 45 reserved, 8
            // padding, the name width and the widest values width, plus 3 at the end.
            int top = 45;
            int linesMaxWidth = 0;

            // The fill is inset by one pixel on the top and left.
            if (Hover)
                gr.FillRectangle(HoverBrush, Bounds.Left + 1, Bounds.Top + 1, Bounds.Width - 1, Bounds.Height - 1);
            else
                gr.FillRectangle(DefaultBrush, Bounds.Left + 1, Bounds.Top + 1, Bounds.Width - 1, Bounds.Height - 1);

            // High-quality smoothing is switched on only for the overlay's circle and restored a
            // few lines below.
            var orgSmooth = gr.SmoothingMode;
            gr.SmoothingMode = SmoothingMode.HighQuality;

            var outputRect = Bounds;
            bool isBrandPlate = this is OverlayPlate;
            // Overlay plates get a circle on the left: filled when the overlay is selected,
            // otherwise outlined with the hover pen while selection-hovered; their text starts 21
            // pixels in instead of 8.
            if (isBrandPlate)
            {
                if (Selected)
                    gr.FillEllipse(SelectedBrush, Bounds.Left + 6, Bounds.Top + 6, Bounds.Height - 12, Bounds.Height - 12);
                else
                    gr.DrawEllipse(SelectionHover ? SelectionHoverPen : SelectedPen, Bounds.Left + 6, Bounds.Top + 6, Bounds.Height - 12, Bounds.Height - 12);

                outputRect.X += 21;
            }
            else
                outputRect.X += 8;

            outputRect.Width -= Bounds.Height;
            top += 8;
            gr.SmoothingMode = orgSmooth;

            var left = outputRect.X;

            string text = getTextName();
            Bounds.X += 2;
            Bounds.Height += 1;
            {
                gr.DrawString(text, TextFont, TextBrush, outputRect, TextFormat);
            } 
            Bounds.X -= 2;

            // Measured width plus 2; it both adds to the content width and places the first value
            // box right after the name.
            linesMaxWidth = (int)gr.MeasureString(text, TextFont).Width + 2;

            top += linesMaxWidth;
            left += linesMaxWidth;

            int count = getLinesCount();
            bool skip = false;
            int length = 0;

            // Value boxes are drawn left to right and empty texts are skipped. length adds each
            // box's full measured width before any clipping, so the content width records what the
            // values need even when they are cut off.
            for (int i = 0; i < count; i++)
            {
                var str = getTextValue(lastMouseHoverBarIndex, i, cashItemSeries?.Settings?.Model);
                if (string.IsNullOrEmpty(str))
                {
                    continue;
                }

                linesMaxWidth = (int)gr.MeasureString(str, TextFont).Width + 2;

                length += linesMaxWidth;
                // 45 pixels are kept free on the right for the buttons. Example: Bounds.Right 300,
                // left 220, box width 50 gives 270 > 255, so the box shrinks to 35 and becomes the
                // last one drawn.
                if ((left + linesMaxWidth) > Bounds.Right - 45)
                {
                    linesMaxWidth = Bounds.Right - left - 45;
                    skip = true;
                }

                var valueRect = new Rectangle(left, Bounds.Y + 2, linesMaxWidth, Bounds.Height - 5);
                var brush = getBrush(i);

                ThemeManager.DrawButtonFrame(gr, brush, null, valueRect, null, AdvancedButtonGroupLocation.Single, true, 7);

                // Text colour is chosen for contrast with the box colour; a brush that is not a
                // SolidBrush is treated as Gray, which gives white text.
                var p = new SolidBrush(ContrastTextColor((brush as System.Drawing.SolidBrush)?.Color ?? Color.Gray));

                {
                    gr.DrawString(str, TextFont, p, valueRect, TextFormat);
                }

                left += linesMaxWidth + 2;

                if (skip)
                    break;
            }

            if (Bounds.Width > 45)
            {
                // Hover images are picked by testing the mouse against the button rectangles from
                // the previous Draw, because the rectangles are recomputed just below.
                var image = Visible ? EditImage : HiddenImage;
                if (EditButtonBounds.Contains(lastMouseMovePt))
                    image = Visible ? EditHoverImage : HiddenHoverImage;

                var image2 = CloseImage;
                if (CloseButtonBounds.Contains(lastMouseMovePt))
                    image2 = CloseHoverImage;

                // Buttons are placed from the right edge: close 3 pixels in, edit 3 pixels left of
                // close; the text area runs from the left (after the 21-pixel circle on overlays)
                // to 5 pixels before the edit button.
                CloseButtonBounds = new Rectangle(Bounds.Right - image2.Width - 3, Bounds.Y, image2.Width, Bounds.Height);
                EditButtonBounds = new Rectangle(CloseButtonBounds.Left - image.Width - 3, Bounds.Y, image.Width, Bounds.Height);

                int zeroOy = Bounds.X + (isBrandPlate ? 21 : 0);
                TextBounds = new Rectangle(zeroOy, Bounds.Y, EditButtonBounds.Left - zeroOy - 5, Bounds.Height);

                VisibilityButtonBounds = isBrandPlate ?
                    new Rectangle(Bounds.Left, Bounds.Y, 21, Bounds.Height) :
                    Rectangle.Empty;

                gr.DrawImageUnscaledAndClipped(image, App.Runtime.ThemeManager.CenterImageRect(EditButtonBounds, image.Size));
                gr.DrawImageUnscaledAndClipped(image2, App.Runtime.ThemeManager.CenterImageRect(CloseButtonBounds, image2.Size));
            }
            else
                VisibilityButtonBounds = EditButtonBounds = CloseButtonBounds = TextBounds = Rectangle.Empty;

            // maxValuesWidth keeps the widest values row since the last ResetLayout. Example: a
            // name measuring 60 (62 with the margin) and values totalling 100 give contentWidth 45
            // + 8 + 62 + 100 + 3 = 218.
            maxValuesWidth = Math.Max(maxValuesWidth, length);
            top += maxValuesWidth;

            contentWidth = top + 3;

            // For plates with value lines the cached width is dropped, so Width follows the latest
            // contentWidth; plates without lines keep the widest width seen.
            if (count != 0)
                cachedWidth = 0;
        }
        #endregion
    }

    public abstract partial class RendererPlate : PlateBase
    {
        protected RendererPlate(AdvancedChartBaseIndicatorRenderer renderer)
        {
            this.renderer = renderer;
        }

        /// <summary>The indicator renderer the plate belongs to.</summary>
        protected internal AdvancedChartBaseIndicatorRenderer renderer;
        public AdvancedChartBaseIndicatorRenderer Renderer => renderer;

        private bool hover;

        /// <summary>
        /// Hover is the plate's own; visibility is the renderer's. Selection is never reported for
        /// these plates, and setting it is ignored.
        /// </summary>
        public override bool Hover
        {
            get { return hover; }
            set { hover = value; }
        }

        public override bool Selected
        {
            get { return false; }
            set { }
        }

        public override bool Visible
        {
            // After Dispose the renderer is null: Visible reads false and writes are dropped.
            get { return renderer != null && renderer.Visible; }
            set { if (renderer != null) renderer.Visible = value; }
        }

        public override void Dispose()
        {
            renderer = null;
        }
    }

    /// <summary>
    /// The plate of an overlay (another instrument drawn on the chart): its symbol and the
    /// overlay's close at the hovered bar.
    /// </summary>
    public partial class OverlayPlate : PlateBase
    {
        private InstrumentChartController overlay;
        private SolidBrush brush;
        private bool hover;

        public OverlayPlate(InstrumentChartController advancedChartOverlay)
        {
            overlay = advancedChartOverlay;
            // SteelBlue is used until the overlay reports a non-empty line colour.
            brush = new SolidBrush(Color.SteelBlue);
        }

        public InstrumentChartController Overlay => overlay;

        public override bool Hover
        {
            get { return hover; }
            set { hover = value; }
        }

        public override bool Selected
        {
            // Selected only while this overlay is the chart's SelectedOverlay; assigning false
            // changes nothing.
            get { return overlay != null && overlay.Chart != null && overlay.Chart.SelectedOverlay == overlay; }
            set
            {
                if (value && overlay?.Chart != null)
                    overlay.Chart.SelectedOverlay = overlay.Chart.SelectedOverlay = overlay;
            }
        }

        public override bool Visible
        {
            // Visibility is read from the overlay but written to its renderer, and only when a
            // renderer exists.
            get { return overlay != null && overlay.IsVisible; }
            set { if (overlay?.Renderer != null) overlay.Renderer.Visible = value; }
        }

        public override string getTextName()
        {
            var instrument = overlay?.instrumentCache;
            // Falls back to the literal name while no instrument is cached.
            return instrument == null ? "Overlay" : instrument.ShortName;
        }

        public override string getTextValue(int lastMouseHoverBarIndex, int lineNumber, ChartSettings seriesSettings = null)
        {
            var series = overlay?.Renderer?.Series as ChartSeries2;
            // "---" is shown when there is no series or the hovered index falls outside [0,
            // Count).
            if (series == null || lastMouseHoverBarIndex < 0 || lastMouseHoverBarIndex >= series.Count)
                return "---";
            double value = series.GetValue(lastMouseHoverBarIndex, 4); // level 4: the close
            var instrument = overlay.instrumentCache;
            // Uses the instrument's price formatting when available, otherwise up to five
            // decimals.
            return instrument != null ? instrument.formatPrice(value, true) : value.ToString("0.#####");
        }

        public override Brush getBrush(int lineNumber)
        {
            // A new brush is made only when the overlay's colour differs from the current one and
            // is not empty, so repeated draws reuse the same brush.
            if (overlay != null && overlay.LineColor != brush.Color && !overlay.LineColor.IsEmpty)
                brush = new SolidBrush(overlay.LineColor);
            return brush;
        }

        public override int getLinesCount()
        {
            return 1;
        }

        public override void Dispose()
        {
            overlay = null;
        }
    }
}

/// <summary>
/// The plate (name and value boxes) of an indicator drawn on the chart; global, because the
/// renderer of a script indicator is Charting.IndicatorPlate. It shows the renderer's text; the
/// plates of script and coloured indicators (IndicatorPlateItem, ColoredPlate) add the values.
/// </summary>
public partial class IndicatorPlate : Charting.RendererPlate
{
    private readonly SolidBrush brush = new SolidBrush(Color.Violet);

    public IndicatorPlate(Charting.AdvancedChartBaseIndicatorRenderer renderer)
        : base(renderer)
    {
    }

    public override string getTextName()
    {
        // Empty once disposed or when the renderer has no text.
        return renderer?.Text ?? string.Empty;
    }

    public override string getTextValue(int lastMouseHoverBarIndex, int lineNumber, Charting.ChartSettings seriesSettings = null)
    {
        return string.Empty;
    }

    public override Brush getBrush(int lineNumber)
    {
        return brush;
    }

    public override int getLinesCount()
    {
        // With no lines, Draw shows only the name, and getTextValue and getBrush are never reached
        // from it.
        return 0;
    }
}

namespace Charting
{
    /// <summary>The plate of the chart's VWAP study: its name, and its status text (as the not-supported key) while it has one.</summary>
    public partial class VwapPlate : PlateBase
    {
        private VwapRenderer renderer;
        private readonly SolidBrush brush = new SolidBrush(Color.Orange);

        public VwapPlate(VwapRenderer renderer)
        {
            this.renderer = renderer;
        }

        public VwapRenderer Renderer => renderer;

        public override bool Visible
        {
            get { return renderer != null && renderer.Visible; }
            set { if (renderer != null) renderer.Visible = value; }
        }

        public override string getTextName() { return "VWAP"; }
        /// <summary>
        /// Returns null while there is no status, which Draw skips; otherwise the status is passed
        /// through Localization2.Translate.
        /// </summary>
        public override string getTextValue(int lastMouseHoverBarIndex, int lineNumber, ChartSettings seriesSettings = null) { return renderer?.StatusText == null ? null : Localization2.Translate(renderer.StatusText); }
        public override Brush getBrush(int lineNumber) { return brush; }
        /// <summary>
        /// Exactly one line while a status text is present, none otherwise.
        /// </summary>
        public override int getLinesCount() { return string.IsNullOrEmpty(renderer?.StatusText) ? 0 : 1; }
        public override void Dispose() { renderer = null; }

        /// <summary>The status text changed, on whatever thread: the plate is measured again and the chart redrawn on its window's thread (its render timer).</summary>
        public void UpdatePlate()
        {
            ResetLayout();
            if (renderer?.chart != null)
                renderer.chart.RenderTimer.Invalidated = true;
        }
    }
}

/// <summary>The plate of a script indicator (Charting.IndicatorPlate renderer): its name.</summary>
public partial class IndicatorPlateItem : IndicatorPlate
{
    public IndicatorPlateItem(Charting.AdvancedChartBaseIndicatorRenderer renderer)
        : base(renderer)
    {
    }

    /// <summary>The script indicator shown.</summary>
    public Indicators.ScriptIndicator Indicator { get; set; }
}

/// <summary>The plate of a coloured indicator (Charting.ColoredIndicator).</summary>
public partial class ColoredPlate : IndicatorPlate
{
    public ColoredPlate(Charting.AdvancedChartBaseIndicatorRenderer renderer)
        : base(renderer)
    {
    }

    /// <summary>The indicator shown.</summary>
    public object Indicator { get; set; }
}
