using System.Drawing;

namespace ChartStyles
{
    /// <summary>
    /// The look of a line as a chart setting: colour, dash style (the index Utils.ApplyLineStyle
    /// takes) and width, with the switches that tell the property editor what it may change.
    /// </summary>
    public class LineStyle
    {
        public Color Color;
        public int Style;
        public int Width;

        /// <summary>
        /// The editor offers a transparency slider for the colour.
        /// </summary>
        public bool SupportSemitransparent;

        /// <summary>
        /// The area under the line is filled; the editor shows the fill switch.
        /// </summary>
        public bool fill;

        /// <summary>
        /// The editor lets the dash style be changed.
        /// </summary>
        public bool changeLineDash;

        /// <summary>
        /// The editor lets the width be changed.
        /// </summary>
        public bool width;

        /// <summary>
        /// The editor lets the colour be changed.
        /// </summary>
        public bool UseColor = true;

        /// <summary>
        /// The editor shows a check box that switches the line on and off; Checked is its state.
        /// </summary>
        public bool ShowCheckBox;
        public bool Checked;

        public LineStyle()
        {
        }

        public LineStyle(Color color, int style, int width)
        {
            this.Color = color;
            this.Style = style;
            this.Width = width;
        }

        /// <summary>
        /// The line is shown (the state of the editor's check box).
        /// </summary>
        public bool Visible
        {
            get { return Checked; }
            set { Checked = value; }
        }

        public int DashStyle
        {
            get { return Style; }
            set { Style = value; }
        }

        public LineStyle Clone()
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
            Color = other.Color;
            Style = other.Style;
            Width = other.Width;
            Checked = other.Checked;
        }

        /// <summary>
        /// The value a setting stores: a copy, so later changes of this style don't reach it.
        /// </summary>
        public LineStyle Serialize()
        {
            return Clone();
        }

        #region Fields

        protected internal Color __n23678201ae93645cc0a9d6ca;
        protected internal Color color;
        public Color LColor { get; set; }
        public int LineType { get; set; }
        public int LStyle { get; set; }
        public int LWidth { get; set; }
        public int StyleIndex { get; set; }

        #endregion

        #region Fields

        protected internal int __ne61631db7c874126156ed601;
        protected internal int dashStyle;
        public bool IsVisible { get; set; }
        protected internal Color lineColor;
        public bool ShowOuterLines { get; set; }
        protected internal float size;
        public Color StyleColor { get; set; }
        public int StyleRay { get; set; }
        public float StyleWidth { get; set; }

        #endregion

        #region Fields

        protected internal int style;

        #endregion
    }
}
