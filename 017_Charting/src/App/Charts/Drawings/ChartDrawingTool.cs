/*
 * Base type for chart drawings: it keeps a drawing's anchor points as x/y pairs, its pens, brushes
 * and cursors taken from the current theme, and its identity (id, chart, symbol, state). Pens are
 * rebuilt whenever Color, LineWidth, Style or StyleRay is set, so those setters must run after
 * InitBlock has created the pen objects. The Properties getter flattens the drawing into a
 * DynProperty list, and callBack reads such a list back; Clone, the XML template and the per-tool
 * default file all go through this pair. Create picks the subclass for a tool type and then
 * applies that type's saved default file.
 */
using System;
using System.Collections;
using System.Drawing;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.cache.Tools;
using System.Xml;
using System.Windows.Forms;
using System.IO;
using Runtime.Script.Charts.Drawings;
using LorbeVik.Cache.Instruments;
using Localization;
using AppCore;
using ChartModel;



namespace App.Charts.Drawings
{
    /// <summary>
    /// Base class for drawings.
    /// </summary>
    public class ChartDrawingTool : IChartItem, IDrawingObject, IToolLocalization, ICloneable, IPlateDrawable
    {
        #region fields

        /// <summary>
        /// One pen created by the static constructor and shared by every drawing; instances use
        /// their own highlightPen from InitBlock.
        /// </summary>
        protected static Pen defaultHighlightPen;

        protected string objectDescription;
        protected Cursor grabCursor;
        protected Cursor hoverCursor;
        protected Cursor crossCursor;
        protected Cursor billetHoverCursor;
        protected Cursor cloneModeCursor;
        protected Cursor lockCursor;
        /// <summary>
        /// Stored and restored through the hidden "WinNum" property; nothing else here reads it.
        /// </summary>
        protected int windowNumber;
        /// <summary>
        /// Restored from "IsBackground"; the property is shown to the user only while
        /// allowBackground is true.
        /// </summary>
        protected bool isBackground;
        protected bool allowBackground;
        protected TimeFrameList timeFrameList;
        /// <summary>
        /// Saved and restored as "property.Stick to"; the StickTo setter ignores a write of the
        /// current value.
        /// </summary>
        protected int stickTo;
        /// <summary>
        /// Null means the drawing is bound to no single chart; setting IsSyncActive to true forces
        /// this back to null.
        /// </summary>
        protected long? chartId;
        /// <summary>
        /// Current ray extension of the line; GetNextRayMode derives the next value from it, and
        /// InitBlock resets it to Segment.
        /// </summary>
        protected LineStyle rayMode;
        protected InstrumentDescription symbol;
        /// <summary>
        /// Price step and decimal places of the assigned symbol, filled in asynchronously by
        /// UpdateSymbolPrecision and attached to each Y point property so editors step by the
        /// instrument's increment.
        /// </summary>
        protected double priceIncrement;
        protected int pricePrecision;
        /// <summary>
        /// One entry per anchor point, each a two-element array of {x, y}; entries past
        /// VisiblePointsCount are additional points that are neither saved nor restored by the
        /// property list.
        /// </summary>
        protected double[][] points;
        protected Font billetFont;
        protected Pen dotPen;
        protected Pen highlightPen;
        protected Brush backgroundBrush;
        protected Color billetForeColor;
        protected Brush billetBackBrush;
        protected Brush billetSolidBrush;
        protected Color billetBackColor;
        protected Brush billetForeBrush;
        protected Brush billetForeLightBrush;
        protected Color color;
        protected int lineWidth;
        protected int style;
        protected int rayStyle;
        /// <summary>
        /// Square of the selection pen width, kept in step by LineWidth so hit tests can compare
        /// squared distances without a square root.
        /// </summary>
        protected int hitRadiusSquared;
        protected Pen linePen;
        protected Pen stylePen;
        protected Pen rayPen;
        protected Pen highlightLinePen;
        protected Pen selectionPen;
        /// <summary>
        /// Set to 128 by ThemeChanged.
        /// </summary>
        protected int billetAlpha;
        protected DataCacheToolToolType toolType;
        /// <summary>
        /// Always "Drawing_" followed by drawingId, rebuilt by the DrawingId setter.
        /// </summary>
        protected string drawingKey;
        protected int drawingId;
        protected AnchorMode anchorMode;
        protected bool enabled;
        protected bool isSyncActive;
        protected bool allowSynchronize;
        protected bool allowLineStyle;
        /// <summary>
        /// Saved and restored as an integer under "CreationMode".
        /// </summary>
        protected CreationMode creationMode;
        /// <summary>
        /// Lock state; the "IsLockLocation" property is derived from it and, when restored,
        /// overrides the value read from "State".
        /// </summary>
        protected DrawingState state;
        protected bool templateMode;

        #endregion

        #region constructors & setters

        static ChartDrawingTool()
        {
            // Translucent highlight (alpha 70) two pixels wide, built once for the whole type.
            defaultHighlightPen = new Pen(Color.FromArgb(70, 119, 161, 246), 2);
        }

        //--------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Object constructor.
        /// </summary>
        //--------------------------------------------------------------------------------------------------------
        protected ChartDrawingTool()
		{
            // Assigns a fresh id from the tool cache through the DrawingId setter, so drawingKey
            // is built too; Clone relies on this fresh id.
            timeFrameList = new TimeFrameList();
            enabled = true;
            DrawingId = DrawingToolsCache.Instance.NextFreeToolIndex();

            allowBackground = true;
            creationMode = default(CreationMode);
            state = DrawingState.NORMAL;
            allowSynchronize = true;
            
            // InitBlock runs last and resets timeFrameList and state again, so it decides the
            // final starting values.
            InitBlock();
        }

        //--------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Initial values.
        /// </summary>
        //--------------------------------------------------------------------------------------------------------
        public virtual void InitBlock()
		{
            // Pens are created with an empty color before ThemeChanged runs, because the Color
            // setter it calls updates these same pen objects.
            hitRadiusSquared = 0;
            linePen = new Pen( Color.Empty);
            stylePen = new Pen( Color.Empty);
            rayPen = new Pen( Color.Empty);
            highlightLinePen = new Pen( Color.Empty);
            selectionPen = new Pen( Color.Empty);
            // Per-instance highlight, stronger (alpha 178) than the shared default pen.
            highlightPen = new Pen(new SolidBrush(Color.FromArgb(178, 119, 161, 246)), 2);
            backgroundBrush = new SolidBrush(Color.White);
            selectionPen.SetLineCap(System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.DashCap.Round);
            // Sets the default color and billet colors while lineWidth is still zero; the
            // LineWidth assignment below then widens every pen.
            ThemeChanged();
            // Style and StyleRay are set before LineWidth; LineWidth then refreshes all pens and
            // the selection width, so every pen ends with width 1 and the selection pen with width
            // 5.
            this.Style = 0;
            StyleRay = 4;
            LineWidth = 1;
            rayMode = LineStyle.Segment;
            anchorMode = default(AnchorMode);
            Localize();
            isBackground = false;
            IsSyncActive = false;
            allowLineStyle = true;
            // Replaces the list made by the constructor, so a later InitBlock call also drops any
            // restored time-frame visibility.
            timeFrameList = new TimeFrameList();
            state = DrawingState.NORMAL;
		}

        /// <summary>
        /// Тема оформления изменилась.
        /// </summary>
        public virtual void ThemeChanged()
        {
            // Goes through the Color setter, so the style, highlight, ray and line pens all take
            // the theme color at once.
            Color = ThemeProvider.ThemeManager().CurrentTheme.Chart_ToolsDefaultColor;
            selectionPen.Color = ThemeProvider.ThemeManager().CurrentTheme.Chart_ToolsSelectionColor;

            BilletForeColor = ThemeProvider.ThemeManager().CurrentTheme.Chart_BilletForeColor;
            BilletBackColor = ThemeProvider.ThemeManager().CurrentTheme.Chart_BilletBackColor;
            // The previous font is disposed before the new one replaces it, so repeated theme
            // changes do not pile up font handles.
            if (billetFont != null)
                billetFont.Dispose();
            billetFont = new System.Drawing.Font(ThemeProvider.ThemeManager().CurrentTheme.Font_11_25px_regular, FontStyle.Regular);
            billetAlpha = 128;

            // Cursors are loaded again on every theme change, so a theme switch takes effect the
            // next time a cursor is requested.
            grabCursor = ResourceLoader.LoadCursor(ThemeProvider.ThemeManager().CurrentTheme.Chart_GrabCursor_FourWay_Path, 0, 0);

            crossCursor = ThemeProvider.ThemeManager().CurrentTheme.GetCursor(ThemeProvider.ThemeManager().CurrentTheme.Chart_CrossCursor);
            cloneModeCursor = ResourceLoader.LoadCursor(ThemeProvider.ThemeManager().CurrentTheme.Chart_CloneModeCursor, 0, 0);

            dotPen = ThemeProvider.ThemeManager().CurrentTheme.Chart_DotPen;
            hoverCursor = ResourceLoader.LoadCursor(ThemeProvider.ThemeManager().CurrentTheme.Chart_HoverCursor, 0, 0);
            billetHoverCursor = ThemeProvider.ThemeManager().CurrentTheme.GetCursor(ThemeProvider.ThemeManager().CurrentTheme.Chart_BilletHoverCursor);
            lockCursor = ResourceLoader.LoadCursor(ThemeProvider.ThemeManager().CurrentTheme.Chart_LockCursor, 0, 0);
        }

        /// <summary>
        /// Method for localization (should be redefined in each tool)
        /// </summary>
        public virtual void Localize()
        {
        }

        /// <summary>
        /// Update main line properties.
        /// </summary>
        private void UpdateStylePen()
        {
            // Errors while applying the style are swallowed, so a bad style index leaves the pen
            // with its new color and width but its old dash pattern.
            try
            {
                stylePen.Color = color;
                stylePen.Width = lineWidth;

                Utils.ApplyLineStyle(stylePen, style);

            }
            catch
            {
            }
        }

        /// <summary>
        /// Update pen width for hit-test.
        /// </summary>
        private void UpdateHitRadius()
        {
            // Example: LineWidth 1 gives a selection pen 5 wide, so the squared radius is 25.
            hitRadiusSquared = (int)Math.Pow(SelectionPen.Width, 2);
        }

        /// <summary>
        /// Update dash lines properties.
        /// </summary>
        private void UpdateLinePen()
        {
            try
            {
                linePen.Color = color;
                linePen.Width = lineWidth;

                // Uses the fixed style index 6 rather than the style field, so this pen never
                // follows the Style setting.
                Utils.ApplyLineStyle(linePen, 6);

            }
            catch
            {

            }
        }

        //--------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Update ray line properties.
        /// </summary>
        //--------------------------------------------------------------------------------------------------------
        private void UpdateRayPen()
        {
            try
            {
                rayPen.Color = color;
                rayPen.Width = lineWidth;

                // Uses rayStyle, set by StyleRay, which InitBlock sets to 4 independently of the
                // main style.
                Utils.ApplyLineStyle(rayPen, rayStyle);
            }
            catch
            {
            }
        }

        //--------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Обновление хайлайт полос.
        /// </summary>
        //--------------------------------------------------------------------------------------------------------
        private void UpdateHighlightLinePen()
        {
            try
            {
                // ColorHighlight is virtual; here it is the line color lightened halfway toward
                // white.
                highlightLinePen.Color = ColorHighlight; 
                highlightLinePen.Width = lineWidth;

                Utils.ApplyLineStyle(highlightLinePen, style);

            }
            catch
            {
            }
        }

        /// <summary>
        /// Создание рисунка по типу инструмента.
        /// </summary>
        /// <returns>Объект рисования.</returns>
        public static ChartDrawingTool Create(DataCacheToolToolType toolType)
        {
            // Maps a stored tool type to its concrete drawing class; a type not listed leaves the
            // result null.
            ChartDrawingTool drawing = null;

            switch (toolType)
            {
                case DataCacheToolToolType.Text:
                    drawing = new ChartTools.TextTool();
                    break;
                case DataCacheToolToolType.Arrow:
                    drawing = new ChartTools.ArrowTool();
                    break;
                case DataCacheToolToolType.Symbol:
                    drawing = new ChartTools.SymbolMark();
                    break;
                case DataCacheToolToolType.InfoLine:
                    drawing = new ChartTools.InfoLineTool();
                    break;
                case DataCacheToolToolType.GannGrid:
                    drawing = new ChartTools.GannGridTool();
                    break;
                case DataCacheToolToolType.GannFan:
                    drawing = new ChartTools.GannFanTool();
                    break;
                case DataCacheToolToolType.GannLine:
                    drawing = new ChartTools.GannLineTool();
                    break;
                case DataCacheToolToolType.FibonacciTimeZone:
                    drawing = new ChartTools.FibonacciTimeZoneTool();
                    break;
                case DataCacheToolToolType.FibonacciTimeGoal:
                    drawing = new ChartTools.FibonacciTimeGoalTool();
                    break;
                case DataCacheToolToolType.FibonacciPhiChannel:
                    drawing = new ChartTools.FibonacciPhiChannelTool();
                    break;
                case DataCacheToolToolType.FibonacciFans:
                    drawing = new ChartTools.FibonacciFansTool();
                    break;
                case DataCacheToolToolType.FibonacciEllipse:
                    drawing = new ChartTools.FibonacciEllipseTool();
                    break;
                case DataCacheToolToolType.FibonacciSpiral:
                    drawing = new ChartTools.FibonacciSpiralTool();
                    break;
                case DataCacheToolToolType.FibonacciArc:
                    drawing = new ChartTools.FibonacciArcTool();
                    break;
                case DataCacheToolToolType.FibonacciExpansion:
                    drawing = new ChartTools.FibonacciExpansionTool();
                    break;
                case DataCacheToolToolType.FibonacciRetracement:
                    drawing = new ChartTools.FibonacciRetracementTool();
                    break;
                case DataCacheToolToolType.PriceChannel:
                    drawing = new ChartTools.PriceChannel();
                    break;
                case DataCacheToolToolType.AndrewsPitchFork:
                    drawing = new ChartTools.AndrewsPitchforkTool();
                    break;
                case DataCacheToolToolType.Ellipse:
                    drawing = new ChartTools.EllipseTool();
                    break;
                case DataCacheToolToolType.Circle:
                    drawing = new ChartTools.CircleTool();
                    break;
                case DataCacheToolToolType.VerticalLine:
                    drawing = new ChartTools.VerticalLineTool();
                    break;
                case DataCacheToolToolType.HorizontalLine:
                    drawing = new ChartTools.HorizontalLineTool();
                    break;
                case DataCacheToolToolType.Line:
                    drawing = new LineTool();
                    break;
                case DataCacheToolToolType.LineArrow:
                    drawing = new ChartTools.ArrowLine();
                    break;
                case DataCacheToolToolType.Rectangle:
                    drawing = new RectangleTool();
                    break;
                case DataCacheToolToolType.Triangle:
                    drawing = new TriangleTool();
                    break;
                case DataCacheToolToolType.Polygon:
                    drawing = new PolygonTool();
                    break;
                case DataCacheToolToolType.LineByAngle:
                    drawing = new ChartTools.AngleLine();
                    break;
                case DataCacheToolToolType.Label:
                    drawing = new ChartTools.CornerTool();
                    break;
                case DataCacheToolToolType.PriceLabel:
                    drawing = new ChartTools.PriceLabel();
                    break;
                case DataCacheToolToolType.RegressionChanel:
                    drawing = new ChartTools.RegressionChannel();
                    break;
                case DataCacheToolToolType.ABCPatern:
                    drawing = new ChartTools.AbcPatternTool();
                    break;
                case DataCacheToolToolType.PPZ:
                    drawing = new ChartTools.PriceZone();
                    break;
                case DataCacheToolToolType.TopBottomPattern:
                    drawing = new ChartTools.GradientAreaTool();
                    break;
                case DataCacheToolToolType.ButterflyGartley:
                    drawing = new ChartTools.ButterflyGartleyTool();
                    break;
                case DataCacheToolToolType.CustomVolumeProfile:
                    drawing = new ChartTools.CustomVolumeProfileTool();
                    break;
            }

            // A new drawing takes the settings saved for its tool type, if any, before it is
            // returned; both Clone and ordinary creation pass through this.
            if (drawing != null)
            {
                drawing.LoadSchemeMyProperties();
            }

            return drawing;
        }

        /// <summary>
        /// Создание массива точек.
        /// </summary>
        /// <param name="level">Количество точек.</param>
        protected void AllocatePoints(int level)
        {
            // Any previous points are discarded; every new point starts at {0, 0}.
            points = new double[level][];

            for (int i = 0; i < points.Length; i++)
            {
                points[i] = new double[2];
            }
        }

        /// <summary>
        /// Refreshes price step and precision of the assigned symbol.
        /// </summary>
        private async void UpdateSymbolPrecision()
        {
            // The symbol is captured before the await so a reply for an older symbol can be
            // recognized and ignored.
            InstrumentDescription requested = symbol;
            try
            {
                // Because the method is async void, the Symbol setter returns before this
                // completes, and priceIncrement and pricePrecision keep their old values until the
                // reply arrives.
                AggregationOptions options = await ((Level2Instrument)ServiceLocator.Instance().InstrumentCache.GetProvider()).GetAggregationOptionsAsync(requested);
                // ReferenceEquals makes the most recently assigned symbol win even if an earlier
                // request finishes later; a null reply changes nothing.
                if (options != null && ReferenceEquals(requested, symbol))
                {
                    priceIncrement = options.MinDelta;
                    pricePrecision = options.getPrecision();
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, leaving the previous increment and precision in place.
                Utils.Log(ex);
            }
        }

        /// <summary>
        /// Copy of the points array.
        /// </summary>
        public double[][] ClonePoints()
        {
            // Deep copy: each point array is cloned, so editing the copy never moves this drawing.
            double[][] copy = new double[points.Length][];
            for (int i = 0; i < points.Length; i++)
            {
                copy[i] = (double[])points[i].Clone();
            }
            return copy;
        }

        /// <summary>
        /// Appends empty points.
        /// </summary>
        /// <param name="count">Number of points to add.</param>
        public void AddPoints(int count)
        {
            // Zero or negative counts leave the points untouched.
            if (count <= 0)
                return;

            double[][] newPoints = new double[points.Length + count][];
            for (int i = 0; i < points.Length; i++)
            {
                // Only x and y are copied into fresh arrays; example: 3 points with count 2 gives
                // 5 points, the last two at {0, 0}.
                newPoints[i] = new double[] { points[i][0], points[i][1] };
            }
            for (int i = points.Length; i < points.Length + count; i++)
            {
                newPoints[i] = new double[2];
            }
            points = newPoints;
        }

        /// <summary>
        /// Removes points from the end.
        /// </summary>
        /// <param name="count">Number of points to remove.</param>
        public void RemovePoints(int count)
        {
            // Zero or negative counts leave the points untouched.
            if (count <= 0)
                return;

            // Keeps the leading points; a count larger than the current length gives a negative
            // size, which the array allocation rejects with an exception.
            double[][] newPoints = new double[points.Length - count][];
            for (int i = 0; i < newPoints.Length; i++)
            {
                newPoints[i] = new double[] { points[i][0], points[i][1] };
            }
            points = newPoints;
        }

        /// <summary>
        /// Lightens the color halfway towards white.
        /// </summary>
        /// <param name="srcColor">Original color.</param>
        /// <returns>Lightened color.</returns>
        public static Color Lighten(Color srcColor)
        {
            // Moves each channel halfway toward 255 and keeps alpha; example: R 100 becomes (255 -
            // 100) * 0.5 + 100 = 177.5, truncated to 177.
            float glowFactor = 0.5f;
            float red = (255 - srcColor.R) * glowFactor + srcColor.R;
            float green = (255 - srcColor.G) * glowFactor + srcColor.G;
            float blue = (255 - srcColor.B) * glowFactor + srcColor.B;

            return Color.FromArgb(srcColor.A, (int)red, (int)green, (int)blue);
        }

        #endregion

        #region properties

        /// <summary>
        /// Description of the drawing.
        /// </summary>
        public virtual string ObjectDescription
        {
            get { return objectDescription; }
            set { objectDescription = value; }
        }

        /// <summary>
        /// Cursor for moving the drawing.
        /// </summary>
        public virtual Cursor GrabCursor
        {
            get { return grabCursor; }
        }

        /// <summary>
        /// Stick to mode.
        /// </summary>
        public int StickTo
        {
            get { return stickTo; }
            set
            {
                // Writing the current value is a no-op.
                if (stickTo == value)
                    return;
                stickTo = value;
            }
        }

        /// <summary>
        /// Chart the drawing belongs to.
        /// </summary>
        public long? ChartId
        {
            get { return chartId; }
            set { chartId = value; }
        }

        /// <summary>
        /// Number of points without additional ones.
        /// </summary>
        public int VisiblePointsCount
        {
            // Example: 5 points with 2 additional points gives 3; only these are written to and
            // read from the property list.
            get { return points.Length - AdditionalPointsCount; }
        }

        /// <summary>
        /// Assigned symbol.
        /// </summary>
        public InstrumentDescription Symbol
        {
            get { return symbol; }
            set
            {
                symbol = value;
                // Starts an asynchronous precision lookup; see UpdateSymbolPrecision for how stale
                // replies are dropped.
                UpdateSymbolPrecision();
            }
        }

        public virtual int MaxPointsCount
        {
            // The base class allows as many points as are currently allocated.
            get { return points.Length; }
        }

        public virtual int MinPointsCount
        {
            get { return 1; }
        }

        public virtual int AdditionalPointsCount
        {
            get { return 0; }
        }

        public Pen DotPen
        {
            get { return dotPen; }
        }

        public Pen HighlightPen
        {
            get { return highlightPen; }
        }

        public Brush BackgroundBrush
        {
            get { return backgroundBrush; }
        }

        /// <summary>
        /// Text color of the billet.
        /// </summary>
        public Color BilletForeColor
        {
            get { return billetForeColor; }
            set
            {
                // The brushes are rebuilt only when the color actually changes; the old brushes
                // are disposed first.
                if (billetForeColor == value)
                    return;
                billetForeColor = value;

                if (billetForeBrush != null)
                    billetForeBrush.Dispose();
                billetForeBrush = new SolidBrush(billetForeColor);

                if (billetForeLightBrush != null)
                    billetForeLightBrush.Dispose();
                // The light brush uses the fore color lightened halfway toward white.
                billetForeLightBrush = new SolidBrush(LightForeColor);
            }
        }

        public Color LightForeColor
        {
            get { return Lighten(billetForeColor); }
        }

        public Brush BilletBackBrush
        {
            get { return billetBackBrush; }
        }

        public Brush BilletSolidBrush
        {
            get { return billetSolidBrush; }
        }

        /// <summary>
        /// Background color of the billet.
        /// </summary>
        public Color BilletBackColor
        {
            get { return billetBackColor; }
            set
            {
                // No equality check here, so every assignment disposes both brushes and creates
                // new ones.
                billetBackColor = value;
                if (billetBackBrush != null)
                    billetBackBrush.Dispose();
                if (billetSolidBrush != null)
                    billetSolidBrush.Dispose();
                // An empty color gives fully transparent brushes instead of a color built from an
                // empty value.
                if (BilletBackColor.IsEmpty)
                {
                    billetBackBrush = new SolidBrush(Color.Transparent);
                    billetSolidBrush = new SolidBrush(Color.Transparent);
                    return;
                }
                // The back brush is half transparent (alpha 127), while the solid brush uses the
                // color as given.
                billetBackBrush = new SolidBrush(Color.FromArgb(127, billetBackColor));
                billetSolidBrush = new SolidBrush(billetBackColor);
            }
        }

        public Brush BilletForeBrush
        {
            get { return billetForeBrush; }
        }

        public Brush BilletForeLightBrush
        {
            get { return billetForeLightBrush; }
        }

        /// <summary>
        /// Line color.
        /// </summary>
        public virtual Color Color
        {
            get { return color; }
            set
            {
                // Every pen that depends on the color is rebuilt; the selection pen keeps its
                // theme color.
                color = value;
                UpdateStylePen();
                UpdateHighlightLinePen();
                UpdateRayPen();
                UpdateLinePen();
            }
        }

        public virtual Color ColorHighlight
        {
            // Derived on every read, so it always follows the current line color.
            get { return Lighten(color); }
        }

        /// <summary>
        /// Line width.
        /// </summary>
        public int LineWidth
        {
            get { return lineWidth; }
            set
            {
                // The whole update is wrapped so a failing pen update cannot make the setter
                // throw.
                try
                {
                    lineWidth = value;
                    UpdateStylePen();
                    UpdateRayPen();
                    UpdateHighlightLinePen();
                    UpdateLinePen();
                    // Selection outline is 4 pixels wider than the line; the hit radius is
                    // recomputed from it on the next line.
                    selectionPen.Width = lineWidth + 4;
                    UpdateHitRadius();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Line style.
        /// </summary>
        public virtual int Style
        {
            set
            {
                // Only the style and highlight pens follow this index; the ray pen uses StyleRay
                // and the dashed line pen uses a fixed style.
                style = value;
                UpdateStylePen();
                UpdateHighlightLinePen();
            }
        }

        /// <summary>
        /// Ray line style.
        /// </summary>
        public virtual int StyleRay
        {
            set
            {
                // Only the ray pen follows this value.
                rayStyle = value;
                UpdateRayPen();
            }
        }

        public int HitRadiusSquared
        {
            get { return hitRadiusSquared; }
        }

        public Pen LinePen
        {
            get { return linePen; }
        }

        public Pen StylePen
        {
            get { return stylePen; }
        }

        public Pen RayPen
        {
            get { return rayPen; }
        }

        public Pen HighlightLinePen
        {
            get { return highlightLinePen; }
        }

        public Pen SelectionPen
        {
            get { return selectionPen; }
        }

        public string DrawingKey
        {
            get { return drawingKey; }
        }

        /// <summary>
        /// Drawing identifier.
        /// </summary>
        public int DrawingId
        {
            get { return drawingId; }
            set
            {
                drawingId = value;
                // Example: id 42 gives the key "Drawing_42".
                drawingKey = "Drawing_" + drawingId.ToString();
            }
        }

        /// <summary>
        /// Synchronization between charts is active.
        /// </summary>
        public bool IsSyncActive
        {
            get { return isSyncActive; }
            set
            {
                // Turning sync on clears chartId, so a synchronized drawing belongs to no single
                // chart; turning it off leaves chartId as it is.
                isSyncActive = value;
                if (isSyncActive)
                    chartId = null;
            }
        }

        //--------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Титульные параметры рисунка.
        /// </summary>
        //--------------------------------------------------------------------------------------------------------
        public virtual System.Collections.ArrayList Properties
		{
			// Builds a new list on each read. Entries in "property.hidden" carry identity and
			// state for saving and cloning, while "property.appearance", "property.Visibility" and
			// "property.Points" are meant for the user; callBack reads back the same names.
			get
			{
				DynProperty dp = null;
                System.Collections.ArrayList properties = new System.Collections.ArrayList();

                dp = new DynProperty("IdNumber", drawingId, 0, "property.hidden");
                properties.Add(dp);

                dp = new DynProperty("chartID", chartId, 3, @"property.hidden");
                properties.Add(dp);

                dp = new DynProperty("ToolType", (int)toolType, 0, "property.hidden");
                properties.Add(dp);

                dp = new DynProperty("property.Stick to", stickTo, 14, "property.hidden");
                dp.PropertyComment = Localizer.Translate("property.chart.stickTo");
                properties.Add(dp);

                dp = new DynProperty("CreationMode", (int)creationMode, 0, "property.hidden");
                properties.Add(dp);

                dp = new DynProperty("State", (int)state, 0, "property.hidden");
                properties.Add(dp);

                dp = new DynProperty("AllowSynchronize", allowSynchronize, 4, "property.hidden");
                properties.Add(dp);

                // Shown to the user only when background placement is allowed; otherwise it is
                // still saved, but hidden.
                dp = new DynProperty("IsBackground", isBackground, 4, allowBackground ? "property.appearance" : "property.hidden");
                dp.SortIndex = 1;
                dp.PropertyComment = Localizer.Translate("property.chart.isBackground");
                properties.Add(dp);

                // Derived from state rather than stored separately; callBack turns it back into
                // LOCK_POSITION or NORMAL.
                dp = new DynProperty("IsLockLocation", state == DrawingState.LOCK_POSITION, 4, "property.appearance");
                dp.SortIndex = 2;
                dp.Tooltip = Localizer.Translate("chart.tools.new_toolbar.buttons.remove.tooltip");
                dp.PropertyComment = Localizer.Translate("property.chart.isLockLocation");
                properties.Add(dp);

                // Color, style and width travel together as one value, and the style part is
                // marked disabled when allowLineStyle is false.
                dp = new DynProperty("Line", new Localization.LineStyle(color, style, lineWidth) { IsStyleDisabled = !allowLineStyle }, 187, "property.appearance");
                dp.SortIndex = 30;
				// The current width is appended to the preset widths so a non-preset width still
				// appears among the choices.
				dp.ObjectVariants = new object[] {1, 2, 4, 6, 8, 10, lineWidth};
                dp.PropertyComment = Localizer.Translate("property.chart.line");
                properties.Add(dp);

                // Visible only when sync is allowed and the tool cache already lists this drawing
                // among its synchronized tools.
                dp = new DynProperty("property.IsSyncActive", IsSyncActive, 4, allowSynchronize && DrawingToolsCache.Instance.SynchronizedTools.Contains(this) ? "property.appearance" : "property.hidden");
                dp.SortIndex = 0;
                properties.Add(dp);

                dp = new DynProperty("ChartObjectTFList", timeFrameList, 207, "property.Visibility");
                properties.Add(dp);

				// save the assigned symbol
                if (Symbol != null)
                    properties.Add(new DynProperty("AssignedSymbol", Symbol.Serialize(), 0x03, "property.hidden"));

                if (points != null)
                {
                    // The full length, additional points included, is saved so callBack can
                    // allocate the same number of points.
                    properties.Add(new DynProperty("Points.Length", points.Length, 0, "property.hidden"));
					// Additional points at the end are skipped; only the visible points get X and
					// Y entries.
					for (int i=0; i<points.Length-AdditionalPointsCount; i++)
					{
                        properties.Add(new DynProperty("X" + i, points[i][0], 5, "property.Points"));
                        // The Y entry carries the symbol's price step and decimal places for
                        // editing.
                        properties.Add(new DynProperty("Y" + i, points[i][1], 1, "property.Points"){ Increment = priceIncrement, DecimalPlaces = pricePrecision });
					}
				}

                dp = new DynProperty("WinNum", windowNumber, 0, "property.hidden");
                properties.Add(dp);

                // Called last, so any extra entries come after all the base entries.
                AddExtraProperties(properties);

				return properties;
            }
		}

        /// <summary>
        /// Восстановление/установка зашифрованных параметров.
        /// </summary>
        /// <param name="properties"></param>
        public virtual void callBack(System.Collections.ArrayList properties)
		{
			// Every entry is optional; a missing name leaves that field as it was. Order matters:
			// IsSyncActive is applied after chartID, and IsLockLocation after State.
			DynProperty dp = DynProperty.FindProperty(properties, "IdNumber");
            // Goes through the setter, so drawingKey follows the restored id.
            if (dp != null)
                DrawingId = (int)dp.Value;
            dp = DynProperty.FindProperty(properties, "chartID");
            if (dp != null)
                if (dp.Value != null)
                {
                    long tmp;
                    // The value is parsed from its text form, so a number of any type or a numeric
                    // string works; anything else, or null, clears the chart binding.
                    if (long.TryParse(dp.Value.ToString(), out tmp))
                        chartId = tmp;
                    else
                        chartId = null;
                }
                else
                    chartId = null;
            dp = DynProperty.FindProperty(properties, "AllowSynchronize");
            if (dp != null)
                allowSynchronize = (bool)dp.Value;
            dp = DynProperty.FindProperty(properties, "ChartObjectTFList");
            if (dp != null && dp.Value is TimeFrameList)
                timeFrameList = (TimeFrameList)dp.Value;
            dp = DynProperty.FindProperty(properties, "ToolType");
            if (dp != null)
                toolType = (DataCacheToolToolType)dp.Value;

            dp = DynProperty.FindProperty(properties, "IsBackground");
            if (dp != null)
                isBackground = (bool)dp.Value;

            dp = DynProperty.FindProperty(properties, "Line");
            if (dp != null && dp.Value is Localization.LineStyle)
            {
                Localization.LineStyle tt = dp.Value as Localization.LineStyle;
                // Applied through the setters so every pen is rebuilt; Color comes first, then
                // Style, then LineWidth, which also resizes the selection pen.
                Color = tt.LineColor;
                // Style index 1 is stored as 3 and every other index passes unchanged; example:
                // StyleIndex 1 gives Style 3, StyleIndex 2 gives 2.
                int style = tt.StyleIndex == 1 ? 3 : tt.StyleIndex;
                Style = style;
                LineWidth = tt.LineWidth;
            }

            dp = DynProperty.FindProperty(properties, "property.IsSyncActive");
            if (dp != null && dp.Value is bool)
                IsSyncActive = (bool)dp.Value;

            dp = DynProperty.FindProperty(properties, "property.Stick to");
            if (dp != null)
                StickTo = (int)dp.Value;

            dp = DynProperty.FindProperty(properties, "CreationMode");
            if (dp != null)
                creationMode = (CreationMode)((int)dp.Value);

            dp = DynProperty.FindProperty(properties, "State");
            if (dp != null)
                state = (DrawingState)((int)dp.Value);

            // symbol
            dp = DynProperty.FindProperty(properties, "AssignedSymbol");
            if (dp != null)
                Symbol = ValueFormatter.DeserializeInstrument((string)dp.Value);

            // points
            dp = DynProperty.FindProperty(properties, "Points.Length");
            if (dp != null && dp.Value != null)
            {
                // Reallocates every point at {0, 0} first, so a point whose X or Y entry is
                // missing or not a double stays at zero.
                AllocatePoints((int)dp.Value);

                // The bound uses the virtual AdditionalPointsCount, matching how Properties wrote
                // the points.
                for (int i = 0; i < points.Length - AdditionalPointsCount; i++)
                {
                    dp = DynProperty.FindProperty(properties, "X" + i);
                    if (dp != null && dp.Value is System.Double)
                        points[i][0] = (System.Double)dp.Value;

                    dp = DynProperty.FindProperty(properties, "Y" + i);
                    if (dp != null && dp.Value is System.Double)
                        points[i][1] = (System.Double)dp.Value;
                }
            }

            dp = DynProperty.FindProperty(properties, "IsLockLocation");
            if (dp != null)
                state = (bool)dp.Value ? DrawingState.LOCK_POSITION : DrawingState.NORMAL;

            dp = DynProperty.FindProperty(properties, "WinNum");
            if (dp != null)
                windowNumber = (int)dp.Value;

            // Runs after all base fields are restored, so it sees the restored points and symbol.
            ApplyExtraProperties(properties);
        }

        /// <summary>
        /// Добавляет дополнительные свойства в рамки, в том числе вложенные.
        /// </summary>
        /// <param name="props">Список свойств рисунка</param>
        protected void AddExtraProperties(ArrayList props)
        {

        }

        /// <summary>
        /// Дополнительные колбэки на изменение свойств врамках.
        /// </summary>
        /// <param name="props">Список свойств.</param>
        protected void ApplyExtraProperties(ArrayList props)
        {

        }

        #endregion

        #region ICloneable

        /// <summary>
        /// Создает копию рисунка.
        /// </summary>
        /// <returns>Object.</returns>
        public object Clone()
        {
            // The new instance comes from Create, so it has already taken a fresh id and the tool
            // type's saved defaults before this drawing's properties overwrite them.
            ChartDrawingTool clone = ChartDrawingTool.Create(toolType);

            // The fresh id is kept because applying the properties copies the source id into the
            // clone.
            int id = clone.DrawingId;
            clone.callBack(Properties);

            // Set directly after callBack, because a restored IsSyncActive of true would have
            // cleared the chart binding.
            clone.chartId = chartId;
            // Restores the fresh id through the setter, so the clone's drawingKey also differs
            // from the source.
            clone.DrawingId = id;

            return clone;
        }

        //--------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Создает копию рисунка и ассоциирует к нужному чарту.
        /// </summary>
        /// <param name="chartId">Идентификатор чарта для копии.</param>
        /// <returns>Объект копии.</returns>
        //--------------------------------------------------------------------------------------------------------
        public ChartDrawingTool CloneForChart(long chartId)
        {
            ChartDrawingTool clone = Clone() as ChartDrawingTool;
            if (clone != null)
            {
                // The only change from Clone is this chart binding, set through the property.
                clone.ChartId = chartId;
            }

            return clone;
        }
        #endregion

        //--------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Получить тип ray из свойств.
        /// </summary>
        /// <param name="properties">Свойства.</param>
        /// <returns>Тип RAY.</returns>
        //--------------------------------------------------------------------------------------------------------
        public static LineStyle ReadRayMode(System.Collections.ArrayList properties)
        {
            // Builds the ray mode from two optional booleans in the list; a missing entry counts
            // as false.
            LineStyle wantedLineMethod = LineStyle.Segment;
            
            bool leftActive = false;
            bool rightActive = false;

            DynProperty dpActive = DynProperty.FindProperty(properties, "property.Left ray");
            if (dpActive != null)
                leftActive = (bool)dpActive.Value;

            dpActive = DynProperty.FindProperty(properties, "property.Right ray");
            if (dpActive != null)
                rightActive = (bool)dpActive.Value;

            // Both flags give BothRays, one flag gives that side's ray, and neither gives Segment.
            if (leftActive && rightActive)
                wantedLineMethod = LineStyle.BothRays;
            else if (leftActive)
                wantedLineMethod = LineStyle.LeftRay;
            else if (rightActive)
                wantedLineMethod = LineStyle.RightRay;
            else
                wantedLineMethod = LineStyle.Segment;

            return wantedLineMethod;
        }

        /// <summary>
        /// Works out the mode after switching one side's ray on or off, keeping the other side as
        /// it is; example: from RightRay, turning the left ray on gives BothRays, and turning the
        /// right ray off gives Segment.
        /// </summary>
        public LineStyle GetNextRayMode(bool isLeft, bool active)
        {
            switch (rayMode)
            {
                case LineStyle.Segment:
                    if (isLeft)
                        return active ? LineStyle.LeftRay : rayMode;
                    return active ? LineStyle.RightRay : rayMode;
                case LineStyle.LeftRay:
                    if (isLeft)
                        return active ? rayMode : LineStyle.Segment;
                    return active ? LineStyle.BothRays : rayMode;
                case LineStyle.RightRay:
                    if (isLeft)
                        return active ? LineStyle.BothRays : rayMode;
                    return active ? rayMode : LineStyle.Segment;
                case LineStyle.BothRays:
                    if (isLeft)
                        return active ? rayMode : LineStyle.RightRay;
                    return active ? rayMode : LineStyle.LeftRay;
            }
            // A rayMode outside the four handled values is returned unchanged.
            return rayMode;
        }

        #region templates

        /// <summary>
        /// Template settings
        /// </summary>
        public virtual XmlElement XmlSettingsTemplate
        {
            get
            {
                // The element belongs to the shared XmlHelper document; each chosen property is
                // imported into it as a deep copy.
                System.Xml.XmlElement node1 = XmlHelper.Document.CreateElement("tool");

                try
                {
                    ArrayList propList = this.Properties;
                    for (int i = 0; i < propList.Count; i++)
                    {
                        var tmpProp = propList[i] as DynProperty;
                        if(tmpProp != null)
                        {
                            // Only appearance (minus lock and sync), colour and visibility groups plus level, arc and
                            // coefficient-style entries go into the template. Ids, chart, points,
                            // symbol and state never do, so applying a template does not move the
                            // drawing or change its identity.
                            if ((tmpProp.Group == "property.appearance" && tmpProp.Name != "IsLockLocation" && tmpProp.Name != "property.IsSyncActive") ||
                                tmpProp.Group == "property.colors_param" ||
                                tmpProp.Name == "chart.tools.points" ||
                                tmpProp.Name.Contains("Level") ||
                                tmpProp.Name.Contains("property.fib.Arc") ||
                                tmpProp.Name == "K" ||
                                tmpProp.Name == "Reverse" ||
                                tmpProp.Group == "property.Visibility")
                            {
                                // Each chosen property is written as its own child element, in the
                                // order Properties listed it.
                                node1.AppendChild(XmlHelper.Document.ImportNode((propList[i] as DynProperty).ToXml(), true));
                            }
                        }
                    }
                }
                catch(Exception ex)
                {
                    // On failure the element built so far is returned, so a template may hold only
                    // some of the properties.
                    Utils.Log(ex);
                }
                return node1;
            }
            set
            {
                try
                {
                    // A null element is ignored and the drawing keeps its current settings.
                    if (value == null)
                        return;

                    ArrayList param = new ArrayList();

                    for (int i = 0; i < value.ChildNodes.Count; i++)
                    {
                        // Only element children named "property" become properties; text, comments
                        // and other elements are skipped.
                        if (value.ChildNodes[i].NodeType == System.Xml.XmlNodeType.Element && value.ChildNodes[i].Name == "property")
                        {
                            param.Add(new DynProperty(value.ChildNodes[i]));
                        }
                    }

                    // Because callBack skips missing names and templates hold no ids, points or
                    // lock state, applying one changes only the saved appearance and visibility.
                    this.callBack(param);
                }
                catch (Exception ex)
                {
                    Utils.Log(ex);
                }
            }
        }

        /// <summary>
        /// Saves default drawing settings.
        /// </summary>
        public void SaveSchemeDefault()
        {
            try
            {
                //---------------------------------------------------------------- Save tool settings
                string filePath = Path.Combine(SettingsFile.GetSettingsDirectory(), "default." + toolType.ToString() + "." + SettingsFileFormat.Extension);

                // The file name is "default.", then the tool type name, then the settings
                // extension, inside the settings directory; example: a Line drawing writes
                // default.Line plus the extension.
                Utils.Log("SAVE setting to file:{0}", filePath);

                // Saves only the template subset from XmlSettingsTemplate, then shows an error or
                // a confirmation box depending on the result.
                if (!SettingsFile.Save(XmlSettingsTemplate, filePath))
                {
                    MessageBoxHelper.Show(Localizer.Translate("workspace.errorSavingFile"),
                        "Error",
                        default(DialogIcon),
                        default(DialogButtons),
                        true,
                        null,
                        null,
                        true);
                }
                else
                {
                    MessageBoxHelper.Show(Localizer.Translate("panel.settings.saveDefault"),
                        Localizer.Translate("panel.settings.Information"),
                        default(DialogIcon),
                        default(DialogButtons),
                        true,
                        null,
                        null,
                        true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so no message box appears when the save throws.
                Utils.Log(ex);
            }
        }

        /// <summary>
        /// Загрузка default file в свойства рисунка.
        /// </summary>
        public void LoadSchemeMyProperties()
        {
            try
            {
                // Uses the same file name as SaveSchemeDefault, built from this instance's
                // toolType.
                string filePath = Path.Combine(SettingsFile.GetSettingsDirectory(), "default." + toolType.ToString() + "." + SettingsFileFormat.Extension);

                // No saved defaults means the drawing keeps its theme settings.
                if (!File.Exists(filePath)) return;

                XmlElement node1 = (XmlElement)SettingsFile.Load("tool", filePath);
                if (node1 != null)
                    this.XmlSettingsTemplate = node1;
            }
            catch (Exception ex)
            {
                Utils.Log(ex);
            }
        }

        /// <summary>
        /// Get properties from default drawing.
        /// </summary>
        /// <returns>Properies.</returns>
        public virtual ArrayList LoadSchemeDefaultProperties()
        {
            try
            {
                // Works on a copy, so this drawing's own settings are untouched.
                ChartDrawingTool locDraw = this.Clone() as ChartDrawingTool;

                // Resets pens, colors, line style, ray mode and lock state to theme values;
                // points, id and chart binding from the copy remain.
                locDraw.InitBlock();
                ArrayList locProperties = locDraw.Properties;

                return locProperties;
            }
            catch (Exception ex)
            {
                Utils.Log(ex);
            }

            // Reached only after an exception, so callers must expect null.
            return null;
        }

        /// <summary>
        /// Шаблон ли объект.
        /// </summary>
        public bool TemplateMode
        {
            get
            {
                return templateMode;
            }

            set
            {
                templateMode = value;
            }
        }

        #endregion
    }
}
