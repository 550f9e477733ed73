/*
 * Dockable chart element that paints one text string in its rectangle. It fills the background in
 * the theme colour, then places the text by LabelAlignment and Padding. When docked left or right,
 * the text turns by -90 or 90 degrees. ThemeChanged reloads brushes and font from the active
 * theme. The constructor calls it, so a label has them before its first draw.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using com.TalnoNor.Trading.commons.options;

namespace Charting
{
    public partial class ChartTextLabel : DockableChartElement
    {
        public string LabelText
        {
            get { return _text; }
            set { _text = value; }
        }

        public ContentAlignment LabelAlignment
        {
            get { return _align; }
            set { _align = value; }
        }

        public override DockStyle Docking
        {
            get { return base.Docking; }
            set
            {
                base.Docking = value;
                // Docking changes rebuild the format. CreateFormat makes a plain StringFormat, so
                // placement is left entirely to GetTextLocation.
                CreateFormat();
            }
        }

        public ChartTextLabel()
        {
            // Defaults: background filled, text turned when docked at a side, no inset.
            _fillBackground = true;
            _rotate = true;
            Padding = Padding.Empty;

            ThemeChanged();
            CreateFormat();
        }

        public ChartTextLabel(string title)
            : this()
        {
            _text = title;
        }

        private void CreateFormat()
        {
            _format = new StringFormat();
        }

        public override void ThemeChanged()
        {
            // New brushes are made on each theme change, from the current theme's text and chart
            // background colours.
            _brush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.LabelsControl_TextColor);
            _background = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Chart_BackgroundColor);
            _font = AppHost.AppContext2.GetInstance().FontList.GetMonospacedFont();
        }

        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            if (!Visible)
            {
                return;
            }
            // The background is filled even when there is no text.
            if (_fillBackground)
            {
                gr.FillRectangle(_background, Rectangle);
            }
            if (string.IsNullOrEmpty(_text))
            {
                return;
            }
            // The text is measured unturned, so for a side-docked label GetTextLocation still
            // works with the horizontal width and height.
            var textSize = gr.MeasureString(_text, _font);
            var pt = GetTextLocation(textSize, window);
            float angle = 0;
            if (_rotate)
            {
                switch (Docking)
                {
                    case DockStyle.Left:
                        angle = -90;
                        break;
                    case DockStyle.Right:
                        angle = 90;
                        break;
                }
            }
            GraphicsState state = null;
            // For a turned label, the origin moves to the text position and rotates, and the text
            // is drawn at the new origin. Saving and restoring the graphics state keeps the
            // transform from reaching later drawing.
            if (angle != 0)
            {
                state = gr.Save();
                gr.TranslateTransform(pt.X, pt.Y);
                gr.RotateTransform(angle);
                pt = Point.Empty;
            }
            gr.DrawString(_text, _font, _brush, pt, _format);
            if (state != null)
            {
                gr.Restore(state);
            }
        }

        /// <summary>
        /// Gives the text's top-left corner for each of the nine alignments. Centred axes split the
        /// spare space equally, for example a 60 px text in a 200 px rectangle at X 0 starts at 70.
        /// TopRight also leaves room for the window's scale width. Any other value puts the text at
        /// the rectangle's corner.
        /// </summary>
        private PointF GetTextLocation(SizeF textSize, ChartWindow window)
        {
            if (_align == ContentAlignment.TopLeft)
                return new PointF(Rectangle.X + Padding.Left, Rectangle.Y + Padding.Top);
            if (_align == ContentAlignment.TopCenter)
                return new PointF(Rectangle.X + (Rectangle.Width - textSize.Width) / 2f, Rectangle.Y + Padding.Top);
            if (_align == ContentAlignment.TopRight)
                return new PointF(Rectangle.X + Rectangle.Width - window.ScaleWidth - textSize.Width - Padding.Right, Rectangle.Y + Padding.Top);
            if (_align == ContentAlignment.MiddleLeft)
                return new PointF(Rectangle.X + Padding.Left, Rectangle.Y + (Rectangle.Height - textSize.Height) / 2f);
            if (_align == ContentAlignment.MiddleCenter)
                return new PointF(Rectangle.X + (Rectangle.Width - textSize.Width) / 2f, Rectangle.Y + (Rectangle.Height - textSize.Height) / 2f);
            if (_align == ContentAlignment.MiddleRight)
                return new PointF(Rectangle.X + Rectangle.Width - textSize.Width - Padding.Left, Rectangle.Y + (Rectangle.Height - textSize.Height) / 2f);
            if (_align == ContentAlignment.BottomLeft)
                return new PointF(Rectangle.X + Padding.Left, Rectangle.Y + Rectangle.Height - textSize.Height - Padding.Bottom);
            if (_align == ContentAlignment.BottomCenter)
                return new PointF(Rectangle.X + (Rectangle.Width - textSize.Width) / 2f, Rectangle.Y + Rectangle.Height - textSize.Height - Padding.Bottom);
            if (_align == ContentAlignment.BottomRight)
                return new PointF(Rectangle.X + Rectangle.Width - textSize.Width, Rectangle.Y + Rectangle.Height - textSize.Height - Padding.Bottom);
            return new PointF(Rectangle.X, Rectangle.Y);
        }

        #region Fields

        protected internal ContentAlignment _align;
        protected internal SolidBrush _background;
        protected internal SolidBrush _brush;
        protected internal bool _fillBackground;
        protected internal Font _font;
        protected internal StringFormat _format;
        protected internal bool _rotate;
        /// <summary>
        /// May be null or empty, in which case Draw paints only the background.
        /// </summary>
        protected internal string _text;

        #endregion

        #region Fields

        public bool IsMovable { get; set; }
        public bool IsSelectable { get; set; }
        /// <summary>The inset of the text from the label's edges (GetTextLocation; none by default).</summary>
        public Padding Padding { get; set; }

        #endregion
    }
}
