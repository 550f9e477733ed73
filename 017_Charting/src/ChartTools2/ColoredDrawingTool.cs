using System.Collections;
using ChartStyles;
using ChartTools;
using Brush = System.Drawing.Brush;
using SolidBrush = System.Drawing.SolidBrush;
using Color = System.Drawing.Color;

namespace ChartTools2 {
    /// <summary>
    /// This class represent a drawing tool with a fill color
    /// </summary>
    public abstract partial class ColoredDrawingTool : DrawingTool {
        /// <summary>
        /// Fill color. It filled in the init block
        /// </summary>
        public Color FillColor {
            // The setter returns early when the colour is unchanged, so the brush is not rebuilt
            // for nothing.
            get { return fillColor; }
            set {
                if (fillColor == value) return;
                fillColor = value;
                // The old brush is disposed before it is replaced, so any reference taken from
                // FillBrush2 earlier becomes invalid.
                if (fillBrush != null)
                    fillBrush.Dispose();
                fillBrush = new SolidBrush(fillColor);
            }
        }

        public Brush FillBrush2 {
            get { return fillBrush; }
        }

        /// <summary>
        /// Create new instance of the class
        /// </summary>
        public ColoredDrawingTool() {
            // InitBlock is virtual, so this call reaches overrides in subclasses before their own
            // constructors have run.
            InitBlock();
        }
        /// <summary>
        /// Init block for variables
        /// </summary>
        public override void InitBlock() {
            base.InitBlock();
            fillEnabled = true;
            // The fill uses the line colour with the fillAlpha transparency. Because this goes
            // through FillColor, the brush is created here.
            FillColor = Color.FromArgb(fillAlpha, base.Color);
        }
        /// <summary>
        /// Gets a list of tool properties
        /// </summary>
        public override ArrayList Properties {
            get {
                ArrayList props = base.Properties;

                LineStyle ct_backClr = new LineStyle(fillColor, 0, 0) { SupportSemitransparent = true, fill = fillEnabled, HideStyle = true, HideWidth = true };
                props.Add(new PropertyItem("property.chart.tools.back", ct_backClr, 187, "property.appearance") { SortIndex = 4 });
                return props;
            }
        }

        /// <summary>
        /// Callback event from tool preferences form
        /// </summary>
        /// <param name="properties">List of the tool properties</param>
        public override void callBack(ArrayList properties) {
            base.callBack(properties);

            PropertyItem backProp = PropertyItem.Find(properties, "property.chart.tools.back");
            if (backProp != null && backProp.Value is LineStyle) {
                LineStyle borderclr = backProp.Value as LineStyle;
                // The colour is assigned through FillColor so the brush is rebuilt along with it.
                FillColor = borderclr.lineColor;
                fillEnabled = ((LineStyle)backProp.Value).fill;
            }
        }

        #region Fields

        protected internal Color fillColor;
        protected internal bool fillEnabled;
        public bool FillEnabled { get; set; }
        protected internal bool gnc;
        public bool IsFilled { get; set; }

        #endregion

        #region Fields the code above uses

        protected internal SolidBrush fillBrush;

        #endregion
    }
}
