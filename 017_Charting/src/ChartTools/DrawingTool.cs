/*
 * Serves as the common base for the chart's drawing objects. It keeps their points in data
 * coordinates and a set of pens and brushes that are rebuilt whenever the theme, colour, width or
 * dash style changes. The drawing's whole state is flattened into a list of ToolProperty entries
 * by Properties and applied back by callBack. That round trip drives cloning, copying settings to
 * and from XML templates, and the per-type default scheme file. CreateTool maps a tool type to its
 * subclass and then applies any saved defaults. Construction runs InitBlock, which must create the
 * pens before ThemeChanged and the Color and LineWidth setters write to them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using Runtime.Script.Charts.Drawings;
using LorbeVik.Cache.Instruments;
using ChartStyles;
using ChartTools2;
using Dialogs;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;
using InstrumentComparer = Charting.InstrumentComparer;
using static Charting.UtilsNames;
// The program's message box (its icon and button sets), which the scheme commands report with.
using MessageWindow = Dialogs.MessageBoxes;
using MessageIcons = Dialogs.PromptIcon;
using MessageButtons = Dialogs.PromptButtons;
// The program's shared settings document, in which the tool's template elements are made.
using TradingPlatform = Charting.SettingsXmlStore;

namespace ChartTools
{
    //Base class for all drawing objects.
    public partial class DrawingTool :
        ChildTool,
        IDrawableObject,
        IDrawableMouse,
        ICloneable,
        ISchemeTemplate
    {
        /// <summary>
        /// One pen shared by every drawing instance: a 2-pixel light blue at alpha 70.
        /// </summary>
        protected static Pen shadowPen = new Pen(Color.FromArgb(70, 119, 161, 246), 2f);

        /// <summary>
        /// Index of the chart window the drawing stands in, saved and restored as the hidden
        /// "WinNum" entry.
        /// </summary>
        protected int windowNumber;
        private string objectFullName;
        protected Cursor hoverCursor;
        protected Cursor crossCursor;
        protected Cursor billetHoverCursor;
        protected Cursor cloneCursor;
        protected Cursor lockCursor;
        private Cursor grabCursor;
        protected bool backColorEnable;
        /// <summary>
        /// Time frames the drawing is shown on, edited through the "ChartObjectTFList" entry;
        /// InitBlock replaces it with a fresh, empty list.
        /// </summary>
        protected TimeframeList visibilityList;
        protected RayDirection rayDirection;
        /// <summary>
        /// Price step of the bound instrument, zero until LoadInstrumentPrecisionAsync finds the
        /// instrument; Properties uses it as the spin step of every Y entry.
        /// </summary>
        protected double minDelta;
        protected int minDeltaPrecision;
        /// <summary>
        /// Each entry is {x, price}; the array length counts the base points first and then
        /// AdditionalPointsCount extra points at the end.
        /// </summary>
        protected double[][] points;
        protected Font textFont;
        /// <summary>
        /// Alpha for area fills, reset to 128 on each theme change.
        /// </summary>
        protected int fillAlpha;
        protected DataCacheToolToolType toolType;
        protected AnchorMode anchorMode;
        protected bool isEnabled;
        protected bool allowSynchronize;
        protected CreationMode creationMode;
        /// <summary>
        /// Lock state; callBack reads it from "State" and then overrides it from "IsLockLocation"
        /// when that entry is present.
        /// </summary>
        protected DrawingState state;

        //The name, which is saved in the file settings.
        public virtual string ObjectDescription
        {
            get { return objectFullName; }
            set { objectFullName = value; }
        }

        public virtual Cursor GrabCursor
        {
            get { return grabCursor; }
        }

        private int stickTo = 0;

        /// <summary>
        /// The value round-trips through the "property.Stick to" entry; assigning the same value
        /// does nothing.
        /// </summary>
        public int StickTo
        {
            get { return stickTo; }
            set
            {
                if (stickTo == value)
                {
                    return;
                }

                stickTo = value;
            }
        }

        /// <summary>
        /// Parsed from text on load, so a missing or unparsable value becomes null; turning
        /// IsSyncActive on also sets it to null.
        /// </summary>
        public long? ChartId { get; set; }

        /// <summary>
        /// Points that the user places, as opposed to derived ones; for example, 3 stored points
        /// with 1 additional point gives 2.
        /// </summary>
        public int BasePointsCount { get { return points.Length - AdditionalPointsCount; } }

        #region Functions already prescribed in the interface

        private InstrumentDescription symbol = null;

        //Ticker
        public InstrumentDescription Instrument
        {
            get { return this.symbol; }
            set { this.symbol = value; }
        }

        //Loads the instrument bound to the drawing and takes its minimal price step and precision.
        public async Task LoadInstrumentPrecisionAsync()
        {
            // When the cache returns no instrument, minDelta and minDeltaPrecision keep their
            // earlier values, zero on a new drawing.
            var keyValuePair = await ((App.DataSource.InstrumentCache)global::Charting.UserSession.Current.GetInstrumentCache()).GetInstrumentAsync(this.symbol);
            if (keyValuePair != null)
            {
                this.minDelta = keyValuePair.MinDelta;
                this.minDeltaPrecision = keyValuePair.getPrecision();
            }
        }

        /// <summary>
        /// Copies each inner array as well as the outer one, so changing the result never moves the
        /// drawing's own points.
        /// </summary>
        public double[][] ClonePoints()
        {
            double[][] points1 = new double[points.Length][];
            for (int i = 0; i < this.points.Length; i++)
            {
                points1[i] = (double[])this.points[i].Clone();
            }
            return points1;
        }

        /// <summary>
        /// By default the allocated length is the limit; subclasses can override it.
        /// </summary>
        public virtual int MaxPointsCount
        {
            get { return points.Length; }
        }

        public virtual int MinPointsCount
        {
            get { return 1; }
        }

        /// <summary>
        /// Count of trailing points that are computed rather than placed; Properties and callBack
        /// leave them out of the X/Y entries.
        /// </summary>
        public virtual int AdditionalPointsCount { get { return 0; } }

        /// <summary>
        /// Builds a new array instead of resizing, so callers holding the old points array keep a
        /// stale copy. Existing points keep only their first two values and the new ones start at
        /// {0, 0}; for example, AddPoints(2) on 3 points gives 5.
        /// </summary>
        public void AddPoints(int count)
        {
            if (count <= 0)
            {
                return;
            }

            double[][] array = new double[points.Length + count][];
            for (int i = 0; i < points.Length; i++)
            {
                array[i] = new double[] { points[i][0], points[i][1] };
            }

            for (int i = points.Length; i < points.Length + count; i++)
            {
                array[i] = new double[2];
            }
            this.points = array;
        }

        /// <summary>
        /// The count must not exceed the current length, since the new size is the length minus the
        /// count; the last points are dropped and the first ones are copied into fresh two-value
        /// arrays.
        /// </summary>
        public void RemovePoints(int count)
        {
            if (count <= 0)
            {
                return;
            }

            double[][] array = new double[this.points.Length - count][];
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = new double[] { points[i][0], points[i][1] };
            }

            this.points = array;
        }

        #endregion

        #region Colors and default properties

        /// <summary>
        /// The four line pens map to the public getters as follows: linePen is BorderPen, rayPen is
        /// SelectionPen, highlightPen is HoverPen2 and selectFatPen is HandlePen. dottedPen is
        /// ToolPen.
        /// </summary>
        private Pen dotsPen;
        private Pen selectPen;
        private Brush selectBrush;
        private Color foreColor;
        private Color backColor;
        private Brush foreBrushHigh;
        private Brush foreBrushLight;
        private Brush backBrush;
        private Brush backBrushHigh;
        private Color colorHighligth;
        private int fatLine;
        private int styleId;
        protected int rayStyle;
        private int hitRadius;
        protected Pen dottedPen;
        private Pen linePen;
        private Pen rayPen;
        private Pen highlightPen;
        private Pen selectFatPen;

        /// <summary>
        /// The id comes from the tool manager's free index, and DisplayName is derived from it.
        /// InitBlock is virtual and runs here, so an override in a subclass executes before that
        /// subclass's constructor body.
        /// </summary>
        protected DrawingTool()
        {
            visibilityList = new TimeframeList();
            isEnabled = true;
            IdNumber = ToolManager.Instance.GetFreeToolIndex();
            backColorEnable = true;
            creationMode = default(CreationMode);
            state = DrawingState.UnlockedLocation;
            allowSynchronize = true;
            InitBlock();
        }

        /// <summary>
        /// Restores factory appearance and state; LoadSchemeDefaultProperties also calls it on a
        /// temporary tool.
        /// </summary>
        public virtual void InitBlock()
        {
            hitRadius = 0;
            // The pens must exist before ThemeChanged below, because the Color setter and
            // selectFatPen.Color write into them.
            dottedPen = new Pen(Color.Empty);
            linePen = new Pen(Color.Empty);
            rayPen = new Pen(Color.Empty);
            highlightPen = new Pen(Color.Empty);
            selectFatPen = new Pen(Color.Empty);

            selectPen = new Pen(new SolidBrush(Color.FromArgb(178, 119, 161, 246)), 2f);
            selectBrush = new SolidBrush(Color.White);
            // Round caps on the handle pen; its width is set later to the line width plus 4.
            selectFatPen.SetLineCap(LineCap.Round, LineCap.Round, DashCap.Round);

            ThemeChanged();
            // The line style is set to 0 and the ray style to 4 before the width, so every pen
            // gets a style before LineWidth applies the width to all of them.
            Style = 0;
            StyleRay = 4;

            // Setting the width here also computes the hit radius: (1 + 4)² = 25.
            LineWidth = 1;
            rayDirection = RayDirection.None;
            anchorMode = AnchorMode.None;

            Localize();
            isBackgroundFilled = false;

            IsSyncActive = false;

            visibilityList = new TimeframeList();
            state = DrawingState.UnlockedLocation;
        }

        /// <summary>
        /// Reapplies the active theme's tool colour, label colours, chart font, fill alpha and
        /// cursors. Because it sets Color, this also resets any colour the user picked, until
        /// callBack applies saved settings again.
        /// </summary>
        public virtual void ThemeChanged()
        {
            ThemeColors colors = ThemeManager.Instance.ActiveTheme.Colors;
            Color = colors.Chart_ToolsDefaultColor;
            selectFatPen.Color = colors.Chart_ToolsSelectionColor;
            ForeColor = colors.Chart_BilletForeColor;
            BackColor = colors.Chart_BilletBackColor;
            // A new Font is created on every call.
            textFont = new Font(AppHost.AppContext2.GetInstance().FontList.GetChartFont(), FontStyle.Regular);
            fillAlpha = 128;
            grabCursor = Assets.ImageCache.LoadCursor(ThemeManager.Instance.ActiveTheme.Chart_GrabCursor_FourWay_Path, 0, 0);
            crossCursor = ThemeManager.Instance.ActiveTheme.GetCursor(ThemeManager.Instance.ActiveTheme.Chart_CrossCursor);
            cloneCursor = Assets.ImageCache.LoadCursor(ThemeManager.Instance.ActiveTheme.Chart_CloneModeCursor, 0, 0);
            dotsPen = PenCache.GetPen(colors.Chart_DotsColor, 2f);
            hoverCursor = Assets.ImageCache.LoadCursor(ThemeManager.Instance.ActiveTheme.Chart_HoverCursor, 0, 0);
            billetHoverCursor = ThemeManager.Instance.ActiveTheme.GetCursor(ThemeManager.Instance.ActiveTheme.Chart_BilletHoverCursor);
            lockCursor = Assets.ImageCache.LoadCursor(ThemeManager.Instance.ActiveTheme.Chart_LockCursor, 0, 0);
        }

        public virtual void Localize()
        {
        }

        /// <summary>
        /// Failures from ApplyLineStyle are swallowed, so the pen keeps whatever colour and width
        /// were already assigned.
        /// </summary>
        private void SetPen()
        {
            try
            {
                linePen.Color = colorHighligth;
                linePen.Width = fatLine;
                Utils.ApplyLineStyle(linePen, styleId);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Squares the handle pen width, so a line width of 2 gives (2 + 4)² = 36; callers can
        /// compare it with squared distances.
        /// </summary>
        private void RecalcHitPath()
        {
            hitRadius = (int)Math.Pow(HandlePen.Width, 2);
        }

        private void SetSelectStyle()
        {
            try
            {
                dottedPen.Color = colorHighligth;
                dottedPen.Width = fatLine;
                // The dotted pen always uses style 6, whatever style the user chose for the line.
                Utils.ApplyLineStyle(dottedPen, 6);
            }
            catch
            {
            }
        }

        private void SetPenStyle()
        {
            try
            {
                rayPen.Color = colorHighligth;
                rayPen.Width = fatLine;
                Utils.ApplyLineStyle(rayPen, rayStyle);
            }
            catch
            {
            }
        }

        private void SetSelectPen()
        {
            try
            {
                // Uses the lightened colour from ColorHighlight, not the drawing colour itself.
                highlightPen.Color = ColorHighlight;
                highlightPen.Width = fatLine;
                Utils.ApplyLineStyle(highlightPen, styleId);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the theme's dots pen from PenCache, not linePen; BorderPen gives linePen.
        /// </summary>
        public Pen LinePen
        {
            get { return dotsPen; }
        }

        public Pen HoverPen
        {
            get { return selectPen; }
        }

        public Brush WhiteBrush
        {
            get { return selectBrush; }
        }

        /// <summary>
        /// Both label brushes are disposed and rebuilt only when the colour actually changes; the
        /// light one comes from LightenColor.
        /// </summary>
        public Color ForeColor
        {
            get { return foreColor; }
            set
            {
                if (foreColor == value)
                {
                    return;
                }

                foreColor = value;
                if (foreBrushHigh != null)
                {
                    foreBrushHigh.Dispose();
                }
                foreBrushHigh = new SolidBrush(foreColor);
                if (foreBrushLight != null)
                {
                    foreBrushLight.Dispose();
                }
                foreBrushLight = new SolidBrush(ForeColorLight);
            }
        }

        public Color ForeColorLight
        {
            get
            {
                return LightenColor(foreColor);
            }
        }

        public Brush FillBrush
        {
            get { return backBrush; }
        }

        public Brush HighlightBrush
        {
            get { return backBrushHigh; }
        }

        /// <summary>
        /// An empty colour gives two transparent brushes. Any other colour gives a fill brush with
        /// alpha 127 and a highlight brush with the colour unchanged; red becomes (127, 255, 0, 0)
        /// for the fill and stays opaque red for the highlight.
        /// </summary>
        public Color BackColor
        {
            get { return backColor; }
            set
            {
                backColor = value;
                if (this.backBrush != null)
                    this.backBrush.Dispose();
                if (this.backBrushHigh != null)
                    this.backBrushHigh.Dispose();

                if (this.BackColor.IsEmpty)
                {
                    this.backBrush = new SolidBrush(Color.Transparent);
                    this.backBrushHigh = new SolidBrush(Color.Transparent);
                }
                else
                {
                    this.backBrush = new SolidBrush(Color.FromArgb(127, this.backColor));
                    this.backBrushHigh = new SolidBrush(this.backColor);
                }
            }
        }

        /// <summary>
        /// Returns the brush made from ForeColor; BackBrushLight returns its lightened partner.
        /// </summary>
        public Brush BackBrush
        {
            get { return foreBrushHigh; }
        }

        public Brush BackBrushLight
        {
            get { return foreBrushLight; }
        }

        //Drawing color.
        public virtual Color Color
        {
            get { return colorHighligth; }
            // Every pen that carries the drawing colour is refreshed. ColorHighlight is derived
            // from it on each read.
            set
            {
                colorHighligth = value;

                SetPen();
                SetSelectPen();
                SetPenStyle();
                SetSelectStyle();
            }
        }

        // Color for selecting drawing.
        public virtual Color ColorHighlight
        {
            // Each channel moves halfway to white; see LightenColor.
            get { return LightenColor(colorHighligth); }
        }

        //Drawing thickness.
        public int LineWidth
        {
            get { return fatLine; }
            // If a step throws, the later steps are skipped, but fatLine keeps the new value. The
            // handle pen is 4 pixels wider than the line so its round caps stay visible around the
            // points.
            set
            {

                try
                {

                    fatLine = value;
                    SetPen();
                    SetPenStyle();
                    SetSelectPen();
                    SetSelectStyle();
                    selectFatPen.Width = fatLine + 4;
                    RecalcHitPath();
                }
                catch
                {

                }

            }
        }

        //Drawing appearance.
        public virtual int Style
        {
            // Write-only; it restyles the border and hover pens, while the ray pen follows
            // StyleRay.
            set
            {
                styleId = value;
                SetPen();
                SetSelectPen();
            }
        }

        //Ray appearance.
        public virtual int StyleRay
        {
            // Only the ray pen follows this value.
            set
            {
                rayStyle = value;
                SetPenStyle();
            }
        }

        /// <summary>
        /// Squared handle pen width, recomputed by each LineWidth assignment.
        /// </summary>
        public int HandleRadius
        {
            get { return hitRadius; }
        }

        public Pen ToolPen
        {
            get { return dottedPen; }
        }
        #endregion

        #region The auxiliary value

        public Pen BorderPen { get { return linePen; } }
        public Pen SelectionPen { get { return rayPen; } }
        public Pen HoverPen2 { get { return highlightPen; } }
        public Pen HandlePen { get { return selectFatPen; } }
        #endregion

        #region Highlighted properties

        private string listID;

        //String ID of the state. To save in the scheme file.
        public string DisplayName
        {
            get { return listID; }
        }

        private int idNumber;

        //Unique ID.
        public int IdNumber
        {
            get { return idNumber; }
            // DisplayName follows the id, so 7 gives "Drawing_7"; callBack and Clone both go
            // through this setter.
            set
            {
                idNumber = value;
                listID = "Drawing_" + idNumber.ToString();
            }
        }

        protected bool isBackgroundFilled;
        private bool isSyncActive;

        public bool IsSyncActive
        {
            get
            {
                return this.isSyncActive;
            }
            // Turning sync on clears ChartId; turning it off leaves ChartId null until something
            // sets it again.
            set
            {
                this.isSyncActive = value;
                if (this.isSyncActive)
                {
                    this.ChartId = null;
                }
            }
        }

        #endregion

        /// <summary>
        /// Discards the old points; every new point is {0, 0}.
        /// </summary>
        protected void AllocatePoints(int level)
        {
            points = new double[level][];
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = new double[2];
            }
        }

        #region toolBar - properties
        /// <summary>
        /// Builds a fresh list on each read. Entries in the "property.hidden" group carry identity
        /// and state for saving and cloning, while the group string decides which dialog section
        /// shows the other entries. callBack reads the same names back.
        /// </summary>
        public virtual ArrayList Properties
        {
            get
            {
                ArrayList properties = new ArrayList();

                // hidden ID
                ToolProperty property = new ToolProperty("IdNumber", idNumber, 0, "property.hidden");
                properties.Add(property);

                // Stored as a nullable long; callBack parses it from its text.
                ToolProperty tmpProp = new ToolProperty("chartID", this.ChartId, (int)ToolProperty.ControlTypes.TextBox, "property.hidden");
                properties.Add(tmpProp);

                property = new ToolProperty("ToolType", (int)toolType, 0, "property.hidden");
                properties.Add(property);

                //Menu - Stick To
                property = new ToolProperty("property.Stick to", stickTo, (int)ToolProperty.ControlTypes.ComboBox, "property.hidden");
                property.Description = Charting.Localization2.Translate("property.chart.stickTo");
                properties.Add(property);

                property = new ToolProperty("CreationMode", (int)creationMode, 0, "property.hidden");
                properties.Add(property);
                property = new ToolProperty("State", (int)state, 0, "property.hidden");
                properties.Add(property);
                // Synchronize State of a Drawing
                property = new ToolProperty("AllowSynchronize", allowSynchronize, (int)ToolProperty.ControlTypes.CheckBox, "property.hidden");
                properties.Add(property);

                //Background color filled
                property = new ToolProperty("IsBackground", isBackgroundFilled, (int)ToolProperty.ControlTypes.CheckBox,
                    backColorEnable == true ? "property.appearance" : "property.hidden");
                property.SortIndex = 1;
                property.Description = Charting.Localization2.Translate("property.chart.isBackground");
                properties.Add(property);

                //Lock of the location.
                property = new ToolProperty("IsLockLocation", state == DrawingState.LockedLocation, (int)ToolProperty.ControlTypes.CheckBox,
                    "property.appearance");
                // The lock is also saved through "State"; on load this checkbox wins, because
                // callBack reads it last.
                property.SortIndex = 2;
                property.Tooltip = Charting.Localization2.Translate("chart.tools.new_toolbar.buttons.remove.tooltip");
                property.Description = Charting.Localization2.Translate("property.chart.isLockLocation");
                properties.Add(property);

                //Line color, style and thickness.
                property = new ToolProperty("Line", new LineStyle(colorHighligth, styleId, fatLine), (int)(ToolProperty.TypeProperty.Color | ToolProperty.TypeProperty.Style |
                    ToolProperty.TypeProperty.Thickness), "property.appearance");
                property.SortIndex = 30;
                // The current width is appended so it is always among the choices, even when it is
                // not one of the fixed ones.
                property.Items = new object[] { 1, 2, 4, 6, 8, 10, fatLine };
                property.Description = Charting.Localization2.Translate("property.chart.line");
                properties.Add(property);

                property = new ToolProperty("property.IsSyncActive", IsSyncActive, (int)ToolProperty.ControlTypes.CheckBox,
                        this.allowSynchronize && ToolManager.Instance.DrawingList.Contains(this) ? "property.appearance" : "property.hidden");
                // Shown only when synchronizing is allowed and the tool manager's list already
                // holds this drawing; otherwise it stays hidden.
                property.SortIndex = 0;
                properties.Add(property);

                property = new ToolProperty("ChartObjectTFList", visibilityList, (int)ToolProperty.TypeProperty.Visibility_TF, "property.Visibility");
                properties.Add(property);

                // The instrument is stored in its serialized form; callBack rebuilds it with
                // InstrumentComparer.Deserialize.
                if (this.symbol != null)
                {
                    properties.Add(new ToolProperty("AssignedSymbol", this.symbol.Serialize(), (int)ToolProperty.ControlTypes.TextBox, "property.hidden"));
                }

                // "Points.Length" records the full length, including additional points, but X/Y
                // entries are written only for the base points, so derived points are not stored.
                if (points != null)
                {
                    properties.Add(new ToolProperty("Points.Length", points.Length, 0, "property.hidden"));
                    for (int i = 0; i < points.Length - AdditionalPointsCount; i++)
                    {
                        var prop1 = new ToolProperty("X" + i.ToString(), points[i][0], (int)ToolProperty.TypeProperty.ValueAfterPoint, "property.Points");
                        prop1.IsSynchro = true;
                        var prop2 = new ToolProperty("Y" + i.ToString(), points[i][1], (int)ToolProperty.TypeProperty.ValuePrices, "property.Points");
                        // The price entry steps by the instrument's price step and shows its
                        // precision; both are zero until the instrument has been loaded.
                        prop2.Increment = this.minDelta;
                        prop2.DecimalPlaces = this.minDeltaPrecision;
                        prop2.IsSynchro = true;
                        properties.Add(prop1);
                        properties.Add(prop2);
                    }
                }

                property = new ToolProperty("WinNum", windowNumber, 0, "property.hidden");
                properties.Add(property);

                OnPropertiesBuilt(properties);
                return properties;
            }
        }

        /// <summary>
        /// load settings
        /// </summary>
        /// <param name="properties">
        /// ArrayList
        /// </param>
        public virtual void callBack(ArrayList properties)
        {

            // Applies a property list, such as one from Properties or an XML template. An entry
            // that is missing leaves its value untouched, so partial lists change only what they
            // name. The casts assume the value types that Properties writes.
            PropertyItem property = PropertyItem.Find(properties, "IdNumber");
            if (property != null)
            {
                IdNumber = (int)property.Value;
            }

            // A non-null value that does not parse as a long also clears the chart binding.
            property = PropertyItem.Find(properties, "chartID");
            if (property != null)
            {
                if (property.Value != null)
                {
                    long chartId;
                    if (long.TryParse(property.Value.ToString(), out chartId))
                    {
                        this.ChartId = chartId;
                    }
                    else
                    {
                        this.ChartId = null;
                    }
                }
                else
                {
                    this.ChartId = null;
                }

            }

            property = PropertyItem.Find(properties, "AllowSynchronize");
            if (property != null)
            {
                this.allowSynchronize = (bool)property.Value;
            }

            // Assigns the list object itself, so the drawing and the property list share it
            // afterwards.
            property = PropertyItem.Find(properties, "ChartObjectTFList");
            if (property != null && property.Value is TimeframeList)
            {
                visibilityList = (TimeframeList)property.Value;
            }

            //The type of drawing
            property = PropertyItem.Find(properties, "ToolType");
            if (property != null)
            {
                toolType = (DataCacheToolToolType)property.Value;
            }

            //Background color filled
            property = PropertyItem.Find(properties, "IsBackground");
            if (property != null)
            {
                isBackgroundFilled = (bool)property.Value;
            }

            //Drawings Color, appearance,
            property = PropertyItem.Find(properties, "Line");
            if (property != null)
            {
                if (property.Value is LineStyle)
                {
                    LineStyle e = property.Value as LineStyle;
                    this.Color = e.lineColor;

                    int style = e.dashStyle;
                    // A saved dash style of 1 is applied as 3; other values pass through
                    // unchanged.
                    if (style == 1)
                    {
                        style = 3;
                    }
                    this.Style = style;

                    this.LineWidth = e.width;
                }
            }

            //Menu for synchronizing window.
            property = PropertyItem.Find(properties, "property.IsSyncActive");
            // Read after "chartID", so a true value here sets ChartId back to null.
            if (property != null && property.Value is bool)
            {
                this.IsSyncActive = (bool)property.Value;
            }

            //Menu - Tighten up to.
            property = PropertyItem.Find(properties, "property.Stick to");
            if (property != null)
            {
                StickTo = (int)property.Value;
            }

            property = PropertyItem.Find(properties, "CreationMode");
            if (property != null)
            {
                this.creationMode = (CreationMode)((int)property.Value);
            }

            // Any value is cast to the enum without range checks.
            property = PropertyItem.Find(properties, "State");
            if (property != null)
            {
                this.state = (DrawingState)((int)property.Value);
            }

            property = PropertyItem.Find(properties, "AssignedSymbol");
            if (property != null)
            {
                // Any cast or deserialization error propagates to the caller.
                this.symbol = InstrumentComparer.Deserialize((string)property.Value);
            }

            property = PropertyItem.Find(properties, "Points.Length");
            if (property != null && property.Value != null)
            {
                // Reallocates the array from the saved length, so points not named by an X/Y
                // entry, including all additional points, start at {0, 0}. Entries whose values
                // are not doubles are skipped and leave zeros.
                this.AllocatePoints((int)property.Value);
                // The length of the base section uses this instance's AdditionalPointsCount.
                for (int i = 0; i < this.points.Length - AdditionalPointsCount; i++)
                {
                    property = PropertyItem.Find(properties, "X" + i.ToString());
                    if (property != null && property.Value is double)
                    {
                        points[i][0] = (double)property.Value;
                    }

                    property = PropertyItem.Find(properties, "Y" + i.ToString());
                    if (property != null && property.Value is double)
                    {
                        points[i][1] = (double)property.Value;
                    }
                }
            }

            // Overrides "State", so a list that holds both entries ends in either LockedLocation
            // or UnlockedLocation.
            property = PropertyItem.Find(properties, "IsLockLocation");
            if (property != null)
            {
                this.state = ((bool)property.Value == true ? DrawingState.LockedLocation : DrawingState.UnlockedLocation);
            }

            property = PropertyItem.Find(properties, "WinNum");
            if (property != null)
            {
                windowNumber = (int)property.Value;
            }

            OnPropertiesApplied(properties);
        }
        /// <summary>
        /// added specific property for drawings
        /// </summary>
        /// <param name="props">
        /// ArrayList
        /// </param>
        protected void OnPropertiesBuilt(ArrayList props)
        {

        }
        /// <summary>
        /// load seting for specific props
        /// </summary>
        /// <param name="props">
        /// </param>
        protected void OnPropertiesApplied(ArrayList props)
        {

        }
        #endregion

        #region clone

        /// <summary>
        /// The new tool is made through CreateTool, so saved type defaults load first, and this
        /// drawing's properties then overwrite them. The new tool's own id is kept aside because
        /// callBack copies this drawing's id. ChartId is copied directly because callBack may have
        /// cleared it when sync is active.
        /// </summary>
        public object Clone()
        {
            DrawingTool obj = CreateTool(toolType);
            int id = obj.IdNumber;
            obj.callBack(Properties);
            obj.ChartId = this.ChartId;
            obj.IdNumber = id;
            return obj;
        }

        /// <summary>
        /// Create copy this object for another chart.
        /// </summary>
        /// <param name="chartId">
        /// The chart Id.
        /// </param>
        /// <returns>
        /// DrawingTool clone
        /// </returns>
        public DrawingTool CloneForChart(long chartId)
        {
            // Clone returns a DrawingTool, so the null branch is reached only if CreateTool found
            // no subclass for the type.
            DrawingTool drawingBase = this.Clone() as DrawingTool;
            if (drawingBase != null)
            {
                drawingBase.ChartId = chartId;
            }

            return drawingBase;
        }

        #endregion

        #region left&right ray switch

        /// <summary>
        /// A missing checkbox entry counts as off; both on gives LeftRightRay.
        /// </summary>
        public static RayDirection ParseRayMode(ArrayList properties)
        {
            RayDirection ce = RayDirection.None;
            bool ls = false;
            bool rs = false;

            PropertyItem prop = PropertyItem.Find(properties, "property.Left ray");
            if (prop != null)
            {
                ls = (bool)prop.Value;
            }

            prop = PropertyItem.Find(properties, "property.Right ray");
            if (prop != null)
            {
                rs = (bool)prop.Value;
            }

            // For example, left on and right off gives LeftRay; both off gives None.
            if (ls && rs)
            {
                ce = RayDirection.LeftRightRay;
            }
            else if (ls == true)
            {
                ce = RayDirection.LeftRay;
            }
            else if (rs == true)
            {
                ce = RayDirection.RightRay;
            }
            else
            {
                ce = RayDirection.None;
            }

            return ce;
        }

        /// <summary>
        /// Computes the mode after one side's checkbox changes, without storing it. For example,
        /// from LeftRay, turning the right side on gives LeftRightRay; from LeftRightRay, turning
        /// the left side off gives RightRay. Turning on a side that is already on, or off a side
        /// that is already off, returns the current mode.
        /// </summary>
        public RayDirection GetRayModeAfterToggle(bool isLeft, bool active)
        {
            switch (rayDirection)
            {

                case RayDirection.None:
                    if (isLeft)
                    {
                        return active != true ? rayDirection : RayDirection.LeftRay;
                    }

                    return active != true ? rayDirection : RayDirection.RightRay;

                case RayDirection.LeftRay:
                    if (isLeft)
                    {
                        return active != true ? RayDirection.None : rayDirection;
                    }

                    return active != true ? rayDirection : RayDirection.LeftRightRay;

                case RayDirection.RightRay:
                    if (isLeft)
                    {
                        return active != true ? rayDirection : RayDirection.LeftRightRay;
                    }

                    return active != true ? RayDirection.None : rayDirection;

                case RayDirection.LeftRightRay:
                    if (isLeft)
                    {
                        return active != true ? RayDirection.RightRay : rayDirection;
                    }

                    return active != true ? RayDirection.LeftRay : rayDirection;
            }

            // Reached only for a value outside the four listed modes, which is returned unchanged.
            return rayDirection;
        }
        #endregion

        #region Graphic support

        /// <summary>
        /// Each channel moves halfway toward 255 and the fractions are truncated, while alpha is
        /// kept. For example, (100, 0, 200) gives 177, 127 and 227.
        /// </summary>
        public static Color LightenColor(Color srcColor)
        {
            float delta = 0.5f;
            float r = ((255 - srcColor.R) * delta) + srcColor.R;
            float g = ((255 - srcColor.G) * delta) + srcColor.G;
            float b = ((255 - srcColor.B) * delta) + srcColor.B;
            return Color.FromArgb(srcColor.A, (int)r, (int)g, (int)b);
        }
        #endregion

        #region Factory

        /// <summary>
        /// Returns null for a tool type with no case. Unless isUseFactoryProperties is true, the
        /// saved default scheme for the type is applied, so new tools start with the user's saved
        /// defaults rather than factory ones.
        /// </summary>
        public static DrawingTool CreateTool(DataCacheToolToolType toolType, bool isUseFactoryProperties = false)
        {
            DrawingTool drawingBase = null;

            switch (toolType)
            {
                case DataCacheToolToolType.Text:
                    drawingBase = new TextTool();
                    break;

                case DataCacheToolToolType.Arrow:
                    drawingBase = new ArrowTool();
                    break;

                case DataCacheToolToolType.Symbol:
                    drawingBase = new SymbolTool();
                    break;

                case DataCacheToolToolType.InfoLine:
                    drawingBase = new InfoLineTool();
                    break;

                case DataCacheToolToolType.GannGrid:
                    drawingBase = new GannGridTool();
                    break;

                case DataCacheToolToolType.GannFan:
                    drawingBase = new GannFanTool();
                    break;

                case DataCacheToolToolType.GannLine:
                    drawingBase = new GannLineTool();
                    break;

                case DataCacheToolToolType.FibonacciTimeZone:
                    drawingBase = new FibonacciTimeZoneTool();
                    break;

                case DataCacheToolToolType.FibonacciTimeGoal:
                    drawingBase = new FibonacciTimeGoalTool();
                    break;

                case DataCacheToolToolType.FibonacciPhiChannel:
                    drawingBase = new FibonacciPhiChannelTool();
                    break;

                case DataCacheToolToolType.FibonacciFans:
                    drawingBase = new FibonacciFanTool();
                    break;

                case DataCacheToolToolType.FibonacciEllipse:
                    drawingBase = new FibonacciEllipseTool();
                    break;

                case DataCacheToolToolType.FibonacciSpiral:
                    drawingBase = new FibonacciSpiralTool();
                    break;

                case DataCacheToolToolType.FibonacciArc:
                    drawingBase = new FibonacciArcTool();
                    break;

                case DataCacheToolToolType.FibonacciExpansion:
                    drawingBase = new FibonacciRetracementTool();
                    break;

                case DataCacheToolToolType.FibonacciRetracement:
                    drawingBase = new FibonacciRetracementTool2();
                    break;

                case DataCacheToolToolType.PriceChannel:
                    drawingBase = new PriceChannelTool();
                    break;

                case DataCacheToolToolType.AndrewsPitchFork:
                    drawingBase = new AndrewsPitchforkTool();
                    break;

                case DataCacheToolToolType.Ellipse:
                    drawingBase = new EllipseTool();
                    break;

                case DataCacheToolToolType.Circle:
                    drawingBase = new CircleTool();
                    break;

                case DataCacheToolToolType.VerticalLine:
                    drawingBase = new VerticalLineTool();
                    break;

                case DataCacheToolToolType.HorizontalLine:
                    drawingBase = new HorizontalLineTool();
                    break;

                case DataCacheToolToolType.Line:
                    drawingBase = new LineTool();
                    break;

                case DataCacheToolToolType.LineArrow:
                    drawingBase = new ArrowLineTool();
                    break;

                case DataCacheToolToolType.Rectangle:
                    drawingBase = new RectangleTool();
                    break;

                case DataCacheToolToolType.Triangle:
                    drawingBase = new TriangleTool();
                    break;

                case DataCacheToolToolType.Polygon:
                    drawingBase = new PolygonTool();
                    break;

                case DataCacheToolToolType.LineByAngle:
                    drawingBase = new AngleLineTool();
                    break;

                case DataCacheToolToolType.Label:
                    drawingBase = new CornerLabelTool();
                    break;

                case DataCacheToolToolType.PriceLabel:
                    drawingBase = new PriceLabelTool();
                    break;

                case DataCacheToolToolType.RegressionChanel:
                    drawingBase = new RegressionChannelTool();
                    break;

                case DataCacheToolToolType.ABCPatern:
                    drawingBase = new AbcPatternTool();
                    break;

                case DataCacheToolToolType.PPZ:
                    drawingBase = new PriceProjectionZoneTool();
                    break;

                case DataCacheToolToolType.TopBottomPattern:
                    drawingBase = new TopBottomPatternTool();
                    break;

                case DataCacheToolToolType.ButterflyGartley:
                    drawingBase = new ButterflyGartleyTool();
                    break;

                case DataCacheToolToolType.CustomVolumeProfile:
                    drawingBase = new CustomVolumeProfile();
                    break;

                // All five wave types share one class, which receives the type to tell them apart.
                case DataCacheToolToolType.ElliottImpulse:
                case DataCacheToolToolType.ElliottCorrection:
                case DataCacheToolToolType.ElliottTriangle:
                case DataCacheToolToolType.ElliottTripleCombo:
                case DataCacheToolToolType.ElliottDoubleCombo:
                    drawingBase = new ElliottTool(toolType);
                    break;

                case DataCacheToolToolType.LongPosition:
                case DataCacheToolToolType.ShortPosition:
                    drawingBase = new LongShortPositionTool(toolType);
                    break;
            }

            // LoadSchemeMyProperties reads the file named by the new tool's own toolType, which
            // the subclass has set by this point.
            if (!isUseFactoryProperties && drawingBase != null)
            {
                drawingBase.LoadSchemeMyProperties();
            }

            return drawingBase;
        }
        #endregion

        #region settings clipboard
        /// <summary>
        /// Template settings.
        /// </summary>
        public virtual XmlElement XmlSettingsTemplate
        {
            // Any exception is logged and the element built so far is returned, so the template
            // may hold only some of the entries.
            get
            {
                XmlElement returnValue = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("tool");

                try
                {
                    ArrayList prop;
                    prop = Properties;

                    for (int i = 0; i < prop.Count; i++)
                    {
                        ToolProperty prop1 = prop[i] as ToolProperty;

                        if (prop1 != null)
                        {
                            // Only appearance (minus lock and sync), colour, visibility,
                            // point-group, level, arc, "K" and "Reverse" entries go into a
                            // template. Hidden entries such as IdNumber, chartID, State and WinNum
                            // are left out, so applying a template never moves a tool to another
                            // chart or changes its identity.
                            if ((prop1.Group == "property.appearance" && prop1.Name != "IsLockLocation" && prop1.Name != "property.IsSyncActive")
                                || prop1.Group == "property.colors_param"
                                || prop1.Name == "chart.tools.points"
                                || prop1.Name.Contains("Level")
                                || prop1.Name.Contains("property.fib.Arc")
                                || prop1.Name == "K"
                                || prop1.Name == "Reverse"
                                || prop1.Group == "property.Visibility")
                            {
                                // Imports each node into the shared settings document, because
                                // ToXmlElement may build it under another document.
                                returnValue.AppendChild(global::Charting.SettingsXmlStore.XmlDocumentProvider.ImportNode(((ToolProperty)prop[i]).ToXmlElement(), true));
                            }
                        }
                    }
                }
                catch (Exception e)
                {

                    Utils.LogException(e);
                }

                return returnValue;
            }
            // Accepts only child elements named "property" and passes them through callBack. Tool
            // properties absent from the template keep their current values, and a null element
            // changes nothing.
            set
            {

                try
                {

                    if (value == null)
                    {
                        return;
                    }

                    ArrayList p = new ArrayList();
                    for (int i = 0; i < value.ChildNodes.Count; i++)
                    {
                        if (value.ChildNodes[i].NodeType == XmlNodeType.Element && value.ChildNodes[i].Name == "property")
                        {
                            p.Add(new ToolProperty(value.ChildNodes[i]));
                        }
                    }

                    callBack(p);
                }
                catch (Exception e)
                {

                    Utils.LogException(e);
                }
            }
        }

        /// <summary>
        /// Save to file setting by default.
        /// </summary>
        public void SaveSchemeDefault()
        {
            // Writes the filtered template to "default.<tool type>.<scheme extension>" in the
            // schemes folder. That is the same path LoadSchemeMyProperties reads, so every tool of
            // this type later built by CreateTool starts from these settings.
            try
            {
                string file = Path.Combine(SelectDrawingSchemeForm.GetSchemesPath(), "default." + toolType.ToString() + "." + DrawingSchemes.SchemeExtension);


                Utils.ShowDebug("SAVE setting to file:{0}", file);

                // A failed save shows the error message and returns before the confirmation
                // message.
                if (!Charting.AppConfig.SaveSettingsNode(XmlSettingsTemplate, file))
                {
                    MessageBoxes.ShowMessage(Charting.Localization2.Translate("workspace.errorSavingFile"), "Error", MessageButtons.OK, MessageIcons.None, true, null, null, true);

                    return;
                }

                MessageBoxes.ShowMessage(Charting.Localization2.Translate("panel.settings.saveDefault"), Charting.Localization2.Translate("panel.settings.Information"), MessageButtons.OK, MessageIcons.None, true, null, null, true);

            }
            catch (Exception e)
            {

                Utils.LogException(e);
            }
        }


        /// <summary>
        /// Custom properties are loaded.
        /// </summary>
        public void LoadSchemeMyProperties()
        {
            try
            {
                // No file for the type means factory settings stay, and any read error is logged
                // and ignored.
                string file = Path.Combine(SelectDrawingSchemeForm.GetSchemesPath(), "default." + toolType.ToString() + "." + DrawingSchemes.SchemeExtension);

                if (!File.Exists(file))
                {
                    return;
                }

                XmlElement settings;
                settings = (XmlElement)Charting.AppConfig.LoadSettingsNode("tool", file);

                if (settings != null)
                {
                    // Goes through the template setter, so only the saved appearance, level and
                    // visibility entries are applied.
                    XmlSettingsTemplate = settings;
                }
            }
            catch (Exception e)
            {

                Utils.LogException(e);
            }
        }

        /// <summary>
        /// Download the embedded properties.
        /// </summary>
        /// <returns>
        /// ArrayList
        /// </returns>
        public virtual ArrayList LoadSchemeDefaultProperties()
        {
            // Lists factory values for this drawing: a tool of the same type is built without
            // saved defaults, then given this drawing's chart, id and points. InitBlock runs
            // again, so theme colours and default widths are used, and the result is returned as
            // properties.
            try
            {
                // Passing true skips the saved scheme file.
                DrawingTool tmpObject = CreateTool(toolType, true);
                tmpObject.ChartId = ChartId;
                tmpObject.IdNumber = IdNumber;
                tmpObject.InitBlock();

                // Only the outer array is copied, so the temporary tool refers to the same inner
                // point arrays as this drawing.
                tmpObject.points = new double[points.Length][];
                points.CopyTo(tmpObject.points, 0);
                return tmpObject.Properties;
            }
            catch (Exception e)
            {

                Utils.LogException(e);
            }

            // Reached only after an exception, which has been logged.
            return null;
        }
        #endregion

        public bool TemplateMode { get; set; }

        #region The model's data under the names the chart uses

        /// <summary>
        /// The drawing's points in data coordinates, {time or bar position, price} each.
        /// </summary>
        public double[][] Points
        {
            get { return points; }
            set { points = value; }
        }

        /// <summary>
        /// Like the members below, this property reads and writes the same backing field as one of
        /// the main properties, so a change through one is seen through all of them.
        /// </summary>
        protected internal double[][] gcq { get { return points; } set { points = value; } }
        protected internal DataCacheToolToolType gdp { get { return toolType; } set { toolType = value; } }
        protected internal DataCacheToolToolType chartToolType { get { return toolType; } set { toolType = value; } }
        protected internal RayDirection gcm { get { return rayDirection; } set { rayDirection = value; } }
        protected internal Font gcs { get { return textFont; } set { textFont = value; } }
        protected internal Font font { get { return textFont; } set { textFont = value; } }
        protected internal Font lFont { get { return textFont; } set { textFont = value; } }
        protected internal Font defaultDrawFont { get { return textFont; } set { textFont = value; } }
        protected internal DataCacheToolToolType cDataCacheTool { get { return toolType; } set { toolType = value; } }
        protected internal double[][] fields { get { return points; } set { points = value; } }
        public double[][] GeneratrixPoints { get { return points; } set { points = value; } }

        /// <summary>The cursor while a drawing is being placed (the theme's cross) and while one is moved.</summary>
        public static Cursor DrawingCursor => Assets.ImageCache.yh(ThemeManager.Instance.ActiveTheme.Chart_CrossCursor, 0, 0);
        public static Cursor DrawCursor => DrawingCursor;
        /// <summary>
        /// The grab cursor is reloaded from the active theme on each read; size returns the same
        /// cursor.
        /// </summary>
        public static Cursor MoveCursor => Assets.ImageCache.LoadCursor(ThemeManager.Instance.ActiveTheme.Chart_GrabCursor_FourWay_Path, 0, 0);
        /// <summary>The tool manager's cursors: over a drawing's label, over a drawing, over a locked
        /// drawing, and while a new drawing is placed.</summary>
        public static Cursor hand => Assets.ImageCache.yh(ThemeManager.Instance.ActiveTheme.Chart_BilletHoverCursor, 0, 0);
        public static Cursor size => MoveCursor;
        public static Cursor lockC => Assets.ImageCache.yh(ThemeManager.Instance.ActiveTheme.Chart_LockCursor, 0, 0);
        public static Cursor cross => DrawingCursor;
        /// <summary>The dash style of the drawing's rays.</summary>
        protected internal int gdg => rayStyle;
        /// <summary>
        /// All of these return the ray dash style set through StyleRay.
        /// </summary>
        protected int styleRay => rayStyle;
        protected int RayStyle => rayStyle;
        protected int lineStyle => rayStyle;
        protected internal RayDirection RayMode => rayDirection;
        /// <summary>
        /// Another name for NeedsRecalculation, as gdt is.
        /// </summary>
        protected internal bool NeedsUpdate { get { return NeedsRecalculation; } set { NeedsRecalculation = value; } }
        public double[][] DataPoints => points;
        public double[][] ValuePoints => points;
        /// <summary>
        /// Reads 0 when no points are allocated; setting it goes through PointCount.
        /// </summary>
        public int PointsCount { get { return points == null ? 0 : points.Length; } set { PointCount = value; } }
        /// <summary>The number of points; setting it adds empty points or drops the last ones (AddPoints/RemovePoints).</summary>
        public int PointCount
        {
            get { return PointsCount; }
            set
            {
                // Grows with AddPoints or shrinks with RemovePoints by the difference; for
                // example, going from 5 to 3 drops the last two points.
                if (value > PointsCount)
                    AddPoints(value - PointsCount);
                else if (value < PointsCount)
                    RemovePoints(PointsCount - value);
            }
        }

        /// <summary>
        /// Points placed so far while the drawing is being created.
        /// </summary>
        public int PlacedPointsCount { get; set; }

        /// <summary>
        /// Extremes of the bars the drawing was computed from (patterns, channels), in data and in
        /// screen coordinates.
        /// </summary>
        public double[][] ExtremumsCoordinates { get; set; }
        /// <summary>
        /// Set from outside; nothing shown here fills it in.
        /// </summary>
        public int[][] ExtremumsScreenCoordinates { get; set; }

        /// <summary>
        /// Another view of toolType, which also picks the subclass in CreateTool and the scheme
        /// file name.
        /// </summary>
        public DataCacheToolToolType ToolType
        {
            get { return toolType; }
            set { toolType = value; }
        }

        public RayDirection Ray
        {
            get { return rayDirection; }
            set { rayDirection = value; }
        }

        /// <summary>
        /// Both names share the same ray mode as Ray.
        /// </summary>
        public RayDirection RayType { get { return rayDirection; } set { rayDirection = value; } }
        public RayDirection Direction { get { return rayDirection; } set { rayDirection = value; } }

        public DrawingState State
        {
            get { return state; }
            set { state = value; }
        }

        /// <summary>
        /// The same lock state as State.
        /// </summary>
        public DrawingState DrawingState { get { return state; } set { state = value; } }

        public AnchorMode AnchorMode
        {
            get { return anchorMode; }
            set { anchorMode = value; }
        }

        public CreationMode CreationMode
        {
            get { return creationMode; }
            set { creationMode = value; }
        }

        public Font TextFont
        {
            get { return textFont; }
            set { textFont = value; }
        }

        public Font Font { get { return textFont; } set { textFont = value; } }

        /// <summary>
        /// Reads the stored style id, and writes through the Style setter so the pens are restyled.
        /// </summary>
        public int LineStyle { get { return styleId; } set { Style = value; } }

        public int LineType { get { return styleId; } set { Style = value; } }
        public DataCacheToolToolType Type => toolType;

        /// <summary>
        /// The time frames the drawing is shown on.
        /// </summary>
        public TimeframeList VisibilityOfItemsOnTimeFrames => visibilityList;
        /// <summary>
        /// The same list object as VisibilityOfItemsOnTimeFrames.
        /// </summary>
        public TimeframeList Timeframe => visibilityList;

        /// <summary>
        /// Hidden on the time frames its visibility list leaves out (else hidden only when the
        /// chart hides all drawings).
        /// </summary>
        public bool HideOnTimeFrame => visibilityList != null && visibilityList.Count > 0;

        /// <summary>
        /// The periods the drawing is drawn on; null or empty: all.
        /// </summary>
        public List<int> APPS => visibilityList;

        /// <summary>
        /// Both this property and WindowNumber share windowNumber, saved as "WinNum".
        /// </summary>
        public int window_number
        {
            get { return windowNumber; }
            set { windowNumber = value; }
        }

        /// <summary>The window the drawing stands in (the tool builder's name of window_number).</summary>
        public int WindowNumber
        {
            get { return windowNumber; }
            set { windowNumber = value; }
        }

        /// <summary>The clicks made on the chart while the drawing was being placed.</summary>
        public int ClickCount { get; set; }

        /// <summary>
        /// The points changed and screen points and derived points must be computed again.
        /// </summary>
        public bool NeedsRecalculation { get; set; } = true;
        /// <summary>Left out of the chart's drawings under the DrawingBehavior.iad mode (nothing sets it).</summary>
        public bool gdv;
        /// <summary>
        /// Reads and writes NeedsRecalculation.
        /// </summary>
        protected internal bool gdt { get { return NeedsRecalculation; } set { NeedsRecalculation = value; } }

        /// <summary>
        /// Drawn under the bars.
        /// </summary>
        public bool OnBackground { get; set; }

        /// <summary>
        /// The drawing is one of a set linked across charts.
        /// </summary>
        public bool IsLinked { get; set; }

        /// <summary>
        /// The same flag saved as "AllowSynchronize"; when it is false the sync checkbox stays
        /// hidden in Properties.
        /// </summary>
        public bool Synchronized
        {
            get { return allowSynchronize; }
            set { allowSynchronize = value; }
        }

        public string Text { get; set; }

        public LabelLocation BilletLocation { get; set; }

        public event EventHandler PointsChanged;

        /// <summary>
        /// The flag is set before the event is raised, so handlers already see that recalculation
        /// is due.
        /// </summary>
        protected void OnPointsChanged()
        {
            NeedsRecalculation = true;
            PointsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// One static pen shared by every drawing: an opaque 2-pixel light blue.
        /// </summary>
        public static Pen SelectedPointPen = new Pen(Color.FromArgb(255, 119, 161, 246), 2f);

        /// <summary>
        /// The cursors shown while a new drawing is being placed and while a point is moved (the
        /// theme's cross and four-way grab cursors).
        /// </summary>
        public static Cursor CreatingCursor => creatingCursor ?? (creatingCursor = ThemeManager.Instance.ActiveTheme.GetCursor(ThemeManager.Instance.ActiveTheme.Chart_CrossCursor));
        /// <summary>
        /// Both cursors are loaded on first read and then cached in the static fields below. Later
        /// theme changes do not replace them, unlike the per-instance cursors in ThemeChanged.
        /// </summary>
        public static Cursor MovingCursor => movingCursor ?? (movingCursor = Assets.ImageCache.LoadCursor(ThemeManager.Instance.ActiveTheme.Chart_GrabCursor_FourWay_Path, 0, 0));
        private static Cursor creatingCursor;
        private static Cursor movingCursor;

        #endregion
    }
}
