/*
 * Label that draws its own text through ThemeManager with optional custom colours, a themed border
 * image and a choice between wrapping and non-wrapping StringFormats. Shared theme resources (the
 * default text brush and two border bitmaps) live in static fields. They are loaded by the static
 * constructor and reloaded whenever the theme changes. Size can come from measured text instead of
 * the base Label logic. When ShowToolTip is on, text, size and font changes re-measure the text
 * and show or clear a tooltip depending on whether it overflows.
 */
using System;


using System.ComponentModel;

using System.Drawing;

using System.Drawing.Text;

using System.Reflection;


using System.Windows.Forms;

using AdvancedControls;

using App.Runtime;

using App.Shared;

using Drawing;



namespace com.TalnoNor.Trading.controls.AdvancedStyle

{
    [ComponentName("AdvancedLabel")]

    [Obfuscation(ApplyToMembers = true, Exclude = true)]

    public partial class AdvancedLabel : System.Windows.Forms.Label, IIdentifiedItem

    {

        /// <summary>
        /// Set once in the constructor from SessionIdProvider.
        /// </summary>
        public string Guid { get; }



        /// <summary>
        /// Draws the theme's information-field image behind the text, or the disabled text-field
        /// image when the label is disabled.
        /// </summary>
        public bool DrawThemedBorder;

        public bool AntiAlias;

        /// <summary>
        /// Makes SetBoundsCore and GetPreferredSize use the measured-text size from
        /// GetCorrectAutoSize.
        /// </summary>
        public bool UseCorrectAutoSize;

        // When true the label lets mouse events through to the control beneath it (its parent).
        public bool EnableMouseTransparency { get; set; }

        /// <summary>
        /// Answering WM_NCHITTEST with HTTRANSPARENT makes Windows treat the label as see-through
        /// for hit testing, so the mouse goes to the window beneath it.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            const int WM_NCHITTEST = 0x84;
            const int HTTRANSPARENT = -1;
            if (EnableMouseTransparency && m.Msg == WM_NCHITTEST)
            {
                m.Result = (System.IntPtr)HTTRANSPARENT;
                return;
            }
            base.WndProc(ref m);
        }

        public int PaddingBottom, PaddingLeft, PaddingRight, PaddingTop;



        // Created with the object: Mono's Label constructor already sets TextAlign, whose setter
        // writes into both, before this class's constructor runs.
        protected StringFormat sf = new StringFormat(), noWrapSf = new StringFormat();

        /// <summary>
        /// Public field that hides the inherited BorderStyle property; OnPaint does not read it.
        /// </summary>
        public BorderStyle BorderStyle;



        private static Image drawBorder;

        private static Image drawBorderDisabled;



        public TextRenderingHint TextRenderingHint { get; set; }

        /// <summary>Draw with the system's text rendering (TextRenderingHint SystemDefault); clearing it keeps the label's own hint.</summary>
        public bool PreferSystemRenderingHint
        {
            get => TextRenderingHint == TextRenderingHint.SystemDefault;
            set { if (value) TextRenderingHint = TextRenderingHint.SystemDefault; }
        }



        /// <summary>
        /// Color.Empty means the colour is not set; OnPaint uses these Empty checks to choose its
        /// drawing path.
        /// </summary>
        private Color _customForeColor = Color.Empty;

        public Color CustomForeColor

        {

            get { return this._customForeColor; }

            // Refresh repaints immediately so the new colour shows without waiting for another
            // invalidation.
            set { this._customForeColor = value; Refresh(); }

        }



        private Color _customShadowColor = Color.Empty;

        public Color CustomShadowColor

        {

            get { return this._customShadowColor; }

            set { this._customShadowColor = value; Refresh(); }

        }


        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Font Font
        {
            get => base.Font;

            set => base.Font = value;
        }



        private Color _customBackColor = Color.Empty;

        public Color CustomBackColor

        {

            get { return this._customBackColor; }

            set { this._customBackColor = value; Refresh(); }

        }



        /// <summary>
        /// Selects sf (wrapping, line-limited) or noWrapSf for drawing and for the alignment
        /// getters.
        /// </summary>
        public bool WordWrap = true;



        public StringAlignment TextAlignment

        {

            get

            {

                if (this.WordWrap)

                    return this.sf.Alignment;



                return this.noWrapSf.Alignment;

            }

            set

            {

                // Both formats get the same value, so switching WordWrap keeps the alignment.
                this.sf.Alignment = this.noWrapSf.Alignment = value;

            }

        }



        public StringAlignment TextLineAlignment

        {

            get

            {

                if (this.WordWrap)

                    return this.sf.LineAlignment;



                return this.noWrapSf.LineAlignment;

            }

            set

            {

                this.sf.LineAlignment = this.noWrapSf.LineAlignment = value;

            }

        }



        public override ContentAlignment TextAlign

        {

            get { return base.TextAlign; }

            set

            {

                base.TextAlign = value;



                // Set the alignment according to the value of the ContentAlignment.

                if (this.TextAlign == ContentAlignment.BottomCenter ||

                    this.TextAlign == ContentAlignment.BottomLeft ||

                    this.TextAlign == ContentAlignment.BottomRight)

                    this.TextLineAlignment = StringAlignment.Far;

                else if (this.TextAlign == ContentAlignment.TopCenter ||

                         this.TextAlign == ContentAlignment.TopLeft ||

                         this.TextAlign == ContentAlignment.TopRight)

                    this.TextLineAlignment = StringAlignment.Near;

                else

                    this.TextLineAlignment = StringAlignment.Center;



                // Horizontal part of the mapping: for example BottomRight gives Far on both axes
                // and MiddleCenter gives Center on both.
                if (this.TextAlign == ContentAlignment.TopLeft ||

                    this.TextAlign == ContentAlignment.BottomLeft ||

                    this.TextAlign == ContentAlignment.MiddleLeft)

                    this.TextAlignment = StringAlignment.Near;

                else if (this.TextAlign == ContentAlignment.TopRight ||

                         this.TextAlign == ContentAlignment.BottomRight ||

                         this.TextAlign == ContentAlignment.MiddleRight)

                    this.TextAlignment = StringAlignment.Far;

                else

                    this.TextAlignment = StringAlignment.Center;

            }

        }



        bool showToolTip = false;

        public bool ShowToolTip

        {

            get { return this.showToolTip; }

            set

            {

                // Only a change acts; turning the tooltip off clears any visible tip by showing
                // empty text.
                if (this.showToolTip != value)

                {

                    this.showToolTip = value;



                    if (!this.showToolTip)

                        ToolTipForm.Instance.ShowTip(this, "", false, false);

                }

            }

        }



        public AdvancedLabel()

        {

            this.Guid = SessionIdProvider.CreateSessionGuid();



            // The formats are replaced with fresh ones here, dropping any alignment written into
            // the earlier instances, so the TextAlign assignment below must come after them to put
            // the alignment back.
            this.sf = new StringFormat();

            this.sf.Trimming = StringTrimming.EllipsisCharacter;

            this.sf.FormatFlags = StringFormatFlags.LineLimit;

            this.noWrapSf = new StringFormat();

            this.noWrapSf.FormatFlags = StringFormatFlags.NoWrap;

            this.noWrapSf.Trimming = StringTrimming.EllipsisCharacter;



            this.TextAlign = ContentAlignment.MiddleLeft;

            this.Font = ThemeManager.Instance.ThemeState.DefaultFont;



            // Double buffering with all painting in WM_PAINT avoids flicker, and ResizeRedraw
            // repaints the whole label after a resize so alignment and ellipsis follow the new
            // size.
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

            this.SetStyle(ControlStyles.ResizeRedraw, true);

            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);

        }



        /// <summary>
        /// Runs once per type: registers ThemeChanged with the theme manager and loads the
        /// resources for the current theme.
        /// </summary>
        static AdvancedLabel()

        {

            ThemeManager.Instance.AddThemeHandler(ThemeChanged);

            ThemeChanged();

        }



        /// <summary>
        /// Shared by every label and replaced on each theme change; used when no custom fore colour
        /// is set.
        /// </summary>
        static Brush labelForegroundBrush;

        private static void ThemeChanged()

        {

            labelForegroundBrush = ColorExtensions.ToSolidBrush(ThemeManager.Instance.ActiveTheme.Colors.LabelForeColor);



            drawBorder = ThemeManager.Instance.ActiveTheme.GetBitmap("components.info_field.19x19_Information_field.png", false);

            drawBorderDisabled = ThemeManager.Instance.ActiveTheme.GetBitmap("components.textfield.textfield_disable.png", false);

        }



        /// <summary>
        /// Only the background is painted by the base class; the text is drawn below, so Label's
        /// own text drawing does not run.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)

        {

            e.Graphics.TextRenderingHint = this.TextRenderingHint;



            base.OnPaintBackground(e);

            Rectangle rect = this.ClientRectangle;



            if (this.CustomBackColor != Color.Empty)

                using (SolidBrush backBrush = new SolidBrush(this.CustomBackColor))
                    e.Graphics.FillRectangle(backBrush, rect);



            // A disabled label with a themed border returns early, so custom fore and shadow
            // colours are ignored in that state.
            if (this.DrawThemedBorder && !Enabled)

            {

                ThemeManager.DrawButtonImage(e.Graphics, drawBorderDisabled, rect, AdvancedButtonGroupLocation.None, true);

                ThemeManager.DrawShadowedText(Text, this.Font, e.Graphics, ThemeManager.Instance.ActiveTheme.Brushes.TextBoxForegroundDisabledBrush, null, rect, WordWrap ? sf : noWrapSf, ImageAlignment.None);



                return;

            }

            else if (this.DrawThemedBorder)

                ThemeManager.DrawButtonImage(e.Graphics, drawBorder, rect, AdvancedButtonGroupLocation.None, true);



            // Fore colour only: plain DrawString with no shadow.
            if (this.CustomForeColor != Color.Empty && this.CustomShadowColor == Color.Empty)

            {

                using (SolidBrush foreBrush = new SolidBrush(this.CustomForeColor))
                    e.Graphics.DrawString(this.Text, this.Font, foreBrush, rect,

                        this.WordWrap ? this.sf : this.noWrapSf);

            }

            else if (this.CustomShadowColor != Color.Empty && this.CustomForeColor != Color.Empty)

            {

                // Fore and shadow both set: shadowed text with the fore brush. The shadow colour
                // is not passed, so it only selects this path. A shadow colour without a fore
                // colour falls to the theme brush below.
                using (SolidBrush foreBrush = new SolidBrush(this.CustomForeColor))
                    ThemeManager.DrawShadowedText(Text, this.Font, e.Graphics, foreBrush, null, rect, WordWrap ? sf : noWrapSf, ImageAlignment.None);

            }

            else

            {

                ThemeManager.DrawShadowedText(Text, this.Font, e.Graphics, labelForegroundBrush, null, rect, WordWrap ? sf : noWrapSf, ImageAlignment.None);

            }                

        }



        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)

        {

            // Size only changes when a size is being set; a move keeps the given width and height.
            if (this.UseCorrectAutoSize && this.AutoSize && (specified & BoundsSpecified.Size) != 0)

            {

                Size size = GetCorrectAutoSize();

                width = size.Width;

                height = size.Height;

            }



            base.SetBoundsCore(x, y, width, height, specified);

        }



        public override Size GetPreferredSize(Size proposedSize)

        {

            if (this.UseCorrectAutoSize)

                return GetCorrectAutoSize();

            else

            {

                // Base size widened by 5 pixels.
                Size size = base.GetPreferredSize(proposedSize);

                size.Width += 5;

                return size;

            }

        }



        /// <summary>
        /// Measures with the current Width as the wrap limit and adds 4 to the height; ToSize
        /// truncates, so 57.3 × 15.2 becomes 57 × 19.
        /// </summary>
        private Size GetCorrectAutoSize()

        {

            using (System.Drawing.Graphics g = CreateGraphics())

            {

                SizeF sz = g.MeasureString(this.Text, this.Font, this.Width);

                sz.Height += 4;



                return sz.ToSize();

            }

        }



        bool needToolTip = false;

        protected override void OnTextChanged(EventArgs e)

        {

            base.OnTextChanged(e);

            CheckForToolTip();

        }



        protected override void OnSizeChanged(EventArgs e)

        {

            base.OnSizeChanged(e);

            CheckForToolTip();

        }



        protected override void OnFontChanged(EventArgs e)

        {

            base.OnFontChanged(e);

            CheckForToolTip();

        }



        /// <summary>
        /// Focus is taken after base handling so mouse-down subscribers run first.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)

        {

            base.OnMouseDown(e);

            this.Focus();

        }



        /// <summary>
        /// Text needs a tooltip when its wrapped height at the current width exceeds Height: with
        /// Height 20 and a measured height of 32 the full text is shown as a tip, otherwise the tip
        /// is cleared.
        /// </summary>
        private void CheckForToolTip()

        {

            if (this.showToolTip)

            {

                Graphics graphics = CreateGraphics();

                needToolTip = graphics.MeasureString(Text, Font, Width).Height > Height;

                graphics.Dispose();



                if (needToolTip)

                    ToolTipForm.Instance.ShowTip(this, Text, false, false);
                else
                    ToolTipForm.Instance.ShowTip(this, "", false, false);

            }

        }

    }

}
