using System.Drawing;

namespace ChartStyles
{
    /// <summary>
    /// The look of a line as a chart setting: colour, dash style (the index Utils.ApplyLineStyle
    /// takes) and width, with the switches that tell the property editor what it may change.
    /// The chart's name of Charting.PenStyle (setting type 187), which the settings are written,
    /// read and edited as.
    /// </summary>
    public class LineStyle : Charting.PenStyle
    {
        /// <summary>
        /// The editor offers a transparency slider for the colour.
        /// </summary>
        public bool SupportSemitransparent;

        /// <summary>
        /// The area under the line is filled; the editor shows the fill switch.
        /// </summary>
        public bool fill;

        /// <summary>
        /// The editor hides the dash style (a fill colour has none).
        /// </summary>
        public bool HideStyle;

        /// <summary>
        /// The editor hides the width (a ray's style and a fill colour have none).
        /// </summary>
        public bool HideWidth;

        /// <summary>
        /// The editor's style list offers all the chart's line styles (UiHelper.CreateChartStyleSettings(true)), not
        /// only the dash styles.
        /// </summary>
        public bool StyleKind;

        /// <summary>
        /// The editor lets the colour be changed.
        /// </summary>
        public bool UseColor = true;

        /// <summary>
        /// The editor shows a check box that switches the line on and off; visible is its state.
        /// </summary>
        public bool ShowCheckBox;

        public LineStyle()
            : this(Color.Empty, 0, 0)
        {
        }

        public LineStyle(Color color, int style, int width)
            : base(color, style, width)
        {
            visible = false;
        }

        public new LineStyle Clone()
        {
            return (LineStyle)MemberwiseClone();
        }

        /// <summary>
        /// Takes colour, style, width and the check box state of another style.
        /// </summary>
        public void Set(LineStyle other)
        {
            if (other == null)
                return;
            lineColor = other.lineColor;
            dashStyle = other.dashStyle;
            width = other.width;
            visible = other.visible;
        }
#region The same colour, dash style and width under the names the callers use
        protected internal float size { get { return width; } set { width = (int)value; } }
        public float StyleWidth { get { return width; } set { width = (int)value; } }
        public bool ShowOuterLines { get; set; }

        /// <summary>The editor hides the colour (a ray's style sets only the dash).</summary>
        public bool HideColor { get { return !UseColor; } set { UseColor = !value; } }
        /// <summary>The scalper's pen settings: a pen shown as a child of its group (no check box of its own), and a pen whose switch applies as soon as it changes (held; nothing reads them yet).</summary>
        public bool _convertForeignWhenChild { get; set; }
        public bool _convertForeignOnChange { get; set; }
        /// <summary>The editor shows an Apply button, offers "no colour", and shows the outer-lines switch.</summary>
        public bool ShowApply { get; set; }
        public bool AllowNoneColor { get; set; }
        public bool EnableOuterLines { get; set; }

        #endregion
    }
}
