/*
 * Hosts one input control beside a painted caption area, and draws the caption either as a themed
 * state image or as a themed box holding text and an optional trailing colon. The hosted control
 * must implement ILabelHost and IImageStateSource. Its StateChanged event only triggers a repaint,
 * and paint reads the current state image again to pick the background and border. Changes to the
 * size, LabelAreaWidth or TrailingWidth all lead to recalcPositionAndSize, which sizes the canvas
 * and places the hosted control beside it, or across the full width below the width threshold.
 * Left clicks on the caption are forwarded to the host.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using AppSettings;
using Localization;

namespace OrderEntry
{
    public class CaptionedLabel : UserControl, ILocalizable, IThemeSupport
    {
        private IContainer components;
        /// <summary>
        /// The hosted control seen as ILabelHost; it is also cast to IImageStateSource for the
        /// state image and the event, and paint and click both use it, so a control must be hosted
        /// before either runs with a positive trailing width.
        /// </summary>
        private ILabelHost iInput;
        /// <summary>
        /// Canvas at the origin that paints the caption; its width is always LabelAreaWidth plus
        /// TrailingWidth, and its height matches this control.
        /// </summary>
        private LabelCanvas priceImage;
        /// <summary>
        /// Picture box inside the canvas that shows the Icon image, and is visible only in image
        /// mode.
        /// </summary>
        private PictureBox priceLabel;
        /// <summary>
        /// Optional caption text brush owned by this control; while it is null, paint uses the
        /// palette's label fore colour brush.
        /// </summary>
        private SolidBrush labelTextBrush;

        private Control _control;
        public Control HostedControl
        {
            get
            {
                return _control;
            }
            set
            {
                // iInput still refers to the previous control here, so the handler is removed from
                // the control being replaced before that control is detached.
                if (_control != null)
                {
                    ((IImageStateSource)iInput).StateChanged -= StateChanged;
                    Controls.Remove(_control);
                }
                if (value != null)
                {
                    _control = value;
                    // This cast throws InvalidCastException for a control that does not implement
                    // ILabelHost.
                    iInput = (ILabelHost)value;
                    Controls.Add(_control);
                    _control.Location = new Point(0, 0);
                    // Adopting the control's height resizes this control and, through
                    // OnSizeChanged, the canvas, so the picture box height on the next line is
                    // taken from the updated canvas height.
                    Height = _control.Height;
                    priceLabel.Height = priceImage.Height - 1;
                    ((IImageStateSource)iInput).StateChanged += StateChanged;
                }
            }
        }

        private int _rightWidth;
        public int TrailingWidth { 
            get
            {
                return _rightWidth;
            }
            set
            {
                _rightWidth = value;
                // Changing the trailing width resizes the canvas and moves the hosted control, if
                // one is hosted.
                recalcPositionAndSize();
            }
        }

        private string _tooltipText;
        public string ToolTipText {
            get
            {
                return _tooltipText;
            }
            set
            {
                _tooltipText = value;
                // The same text is registered on both the canvas and the picture box, so hovering
                // over either one shows it.
                setToolTip(value);
            }
        }

        public Cursor LabelCursor {
            get
            {
                return priceImage.Cursor;
            }
            set
            {
                priceImage.Cursor = value;
            }
        }

        /// <summary>
        /// Font for the caption text and the colon, read from the current theme on each access, so
        /// a theme switch takes effect on the next paint.
        /// </summary>
        private Font priceFont
        {
            get
            {
                return ThemeManager.Current2().ThemePalette.Font_11_25px_regular;
            }
        }

        public Image Icon {
            get
            {
                return priceLabel.Image;
            }
            set
            {
                // A null image is ignored and leaves the current mode and image unchanged.
                if (value == null)
                    return;                
                // Switches to image mode; paint then draws the host's state image instead of the
                // text box, and a later LabelText switches back.
                _labelType = ImageState.Image;
                priceLabel.Image = value;
                priceLabel.Visible = true;
                recalcImagePosition();
            }
        }

        private void recalcImagePosition()
        {
            if (priceLabel.Image == null) return;
            // Centres the image vertically and rounds up: a picture box 20 high with a 13-high
            // image gives ceil(3.5) = 4; a result of zero or less is clamped to 1.
            int newTop = (int)Math.Ceiling((priceLabel.Height - priceLabel.Image.Height)/ 2.0);
            if (newTop <= 0) newTop = 1;
            priceLabel.Top = newTop;
            // The height shrinks by the top offset plus 2, so a 21-high canvas with a top of 4
            // gives a picture box 15 high.
            priceLabel.Height = priceImage.Height - newTop - 2;
        }

        String _textValue;
        public string LabelText
        {
          get
          {
            return _textValue;
          }
          set
          {
            // Null is ignored; setting text switches to text mode and hides the picture box, so of
            // Icon and LabelText the one set last decides the mode.
            if (value == null)
              return;
            _textValue = value;
            _labelType = ImageState.Text;
            priceLabel.Visible = false;
            priceImage.Invalidate();
          }
        }
        
		public Color? TextColor
        {
            get
            {
                return labelTextBrush?.Color;
            }
            set
            {
                // A null value is ignored and the current brush is kept.
                if (!value.HasValue)
                    return;
                // The previous brush is disposed before it is replaced, because this control owns
                // it.
                labelTextBrush?.Dispose();
                labelTextBrush = new SolidBrush(value.Value);

                priceImage.Invalidate();
            }
        }

        /// <summary>
        /// Backs LabelAreaWidth, and is also the hosted control's left offset in the wide layout.
        /// </summary>
        private int _priceLeftMargin;
        public int LabelAreaWidth
        {
            get
            {
                return _priceLeftMargin;
            }
            set
            {
                _priceLeftMargin = value;
                recalcPositionAndSize();
            }
        }

        private bool _showSemiColon;
        public bool ShowColon
        {
            get
            {
                return _showSemiColon;
            }
            set
            {
                _showSemiColon = value;
                priceImage.Invalidate();
            }
        }

        /// <summary>
        /// Extra horizontal offset added to the caption text's x position in paint.
        /// </summary>
        private int _priceLabelWidth;

        /// <summary>
        /// Width below which the canvas is hidden and the hosted control takes the full width of
        /// this control.
        /// </summary>
        private int _minWidthToShowPriceLabel;
        
        /// <summary>
        /// Chooses image or text painting; Icon and LabelText set it.
        /// </summary>
        private ImageState _labelType;
        
        public CaptionedLabel()
            : base()
        {
            _textValue = String.Empty;
            _minWidthToShowPriceLabel = 100;
            _showSemiColon = true;
            InitializeComponent();
            // The canvas must exist before initializePriceLabel, because the picture box is added
            // to the canvas's own controls.
            initializeComponents();
            initializePriceLabel();
            // Replaces the Font scaling that InitializeComponent chose, so WinForms does not
            // rescale the pixel layout.
            this.AutoScaleMode = AutoScaleMode.None;
        }

        public CaptionedLabel(Control c) : this()
        {
            // A control without ILabelHost is rejected with ArgumentException before anything is
            // hosted.
            if (!(c is ILabelHost)) throw new ArgumentException();
            HostedControl = c;
        }

        private void initializeComponents()
        {
            priceImage = new LabelCanvas();
            priceImage.BackColor = Color.Transparent;
            priceImage.Paint += new PaintEventHandler(priceImage_Paint);
            priceImage.MouseDown += new MouseEventHandler(priceImage_MouseDown);
            Controls.Add(priceImage);
        }

        private void initializePriceLabel()
        {
            priceLabel = new PictureBox();
            priceLabel.Visible = false;
            priceLabel.Top = 1;
            priceLabel.Left = 4;
            // The picture box shares the canvas click handler, so clicks on the icon reach the
            // host too.
            priceLabel.MouseDown += new MouseEventHandler(priceImage_MouseDown);
            priceImage.Controls.Add(priceLabel);
        }

        private void priceImage_MouseDown(object sender, MouseEventArgs e)
        {
            // Only left clicks are forwarded; the canvas is repainted afterwards so that any state
            // change from the click is shown.
            if (e.Button != MouseButtons.Left)
                return;
            iInput.OnLabelClick();
            priceImage.Invalidate();
        }

        private void priceImage_Paint(object sender, PaintEventArgs e)
        {

            // Nothing is painted while the trailing width is zero or negative, which includes the
            // default before TrailingWidth is set.
            if (_rightWidth <= 0) return;

            // The state image is compared by reference with the AdvancedTextBox state images; any
            // other image keeps the normal background and border.
            Image currentImage = ((IImageStateSource)iInput).GetCurrentImage();
            Rectangle labelClientRectangle = new Rectangle(0, 0, LabelAreaWidth + _rightWidth, this.Height);

            if (_labelType == ImageState.Image)
            {
                ThemeManager.DrawGlowEffect(e.Graphics, currentImage, labelClientRectangle, AdvancedButtonGroupLocation.center, false);
            }
            else
            {
                Brush textBrush = ThemeManager.Current2().ThemePalette.TextBox_BackGround_ColorBrush;
                Pen p = ThemeManager.Current2().ThemePalette.Input_Border_ColorPen;

                if (currentImage == AdvancedTextBox.disabledStateImage)
                {
                    textBrush = ThemeManager.Current2().ThemePalette.TextBox_BackGround_Disabled_ColorBrush;
                    p = ThemeManager.Current2().ThemePalette.Input_Border_Disabled_ColorPen;
                }
                else if (currentImage == AdvancedTextBox.editingStateImage)
                {
                    textBrush = ThemeManager.Current2().ThemePalette.TextBox_BackGround_Active_ColorBrush;
                    p = ThemeManager.Current2().ThemePalette.Input_Border_Active_ColorPen;
                }
                else if (currentImage == AdvancedTextBox.hoverStateImage)
                {
                    textBrush = ThemeManager.Current2().ThemePalette.TextBox_BackGround_Hover_ColorBrush;
                    p = ThemeManager.Current2().ThemePalette.Input_Border_Hover_ColorPen;
                }
                else if (currentImage == AdvancedTextBox.errorStateImage)
                {
                    // The error state reuses the active background and only swaps in the error
                    // border pen.
                    textBrush = ThemeManager.Current2().ThemePalette.TextBox_BackGround_Active_ColorBrush;
                    p = ThemeManager.Current2().ThemePalette.Input_Border_Error_ColorPen;
                }

                // The box is narrowed and shortened by the pen width, so a 2-pixel pen on a 150 by
                // 21 area draws a 148 by 19 rectangle.
                ThemeManager.DrawGlowEffect(e.Graphics, textBrush, p, new Rectangle(labelClientRectangle.X, labelClientRectangle.Y, labelClientRectangle.Width - (int)p.Width, labelClientRectangle.Height - (int)p.Width), null, AdvancedButtonGroupLocation.center, true, 7);

                SolidBrush b = labelTextBrush ?? ThemeManager.Current2().ThemePalette.LabelForeColorBrush;
                // Text starts 3 pixels plus _priceLabelWidth from the left, at the vertical offset
                // the host supplies.
                e.Graphics.DrawString(LabelText, priceFont, b, 3 + _priceLabelWidth, iInput.TopTextOffset);
                if (!_showSemiColon) return;
                float width = e.Graphics.MeasureString(":", priceFont).Width;
                // The colon is aligned to the right end of the label area by subtracting its
                // measured width, which places it just left of where the hosted control starts in
                // the wide layout.
                e.Graphics.DrawString(":", priceFont, b, LabelAreaWidth - width, iInput.TopTextOffset);
            }
        }

        private void StateChanged(object sender, EventArgs e)
        {
            priceImage.Invalidate();
        }

        private void setToolTip(string toolTip)
        {
            if (priceImage != null)
                ToolTipHelper.ToolTipService().AddToolTip(priceImage, toolTip, false, false);

            if (priceLabel != null)
                ToolTipHelper.ToolTipService().AddToolTip(priceLabel, toolTip, false, false);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            priceImage.Location = new Point(0, 0);
            // Below the width threshold the canvas is hidden, and recalcPositionAndSize gives the
            // hosted control the whole width.
            priceImage.Visible = this.Width >= _minWidthToShowPriceLabel;

            recalcPositionAndSize();
        }

        private void recalcPositionAndSize()
        {
            priceImage.Size = new Size(LabelAreaWidth + _rightWidth, this.Height);
            priceImage.Invalidate();

            // The hosted control is laid out only once one is set.
            if (_control == null) return;
            // With LabelAreaWidth 80 and Width 300, the control sits at x 80 and is 220 wide; at
            // Width 90 it spans 0 to 90 while the canvas is hidden.
            if (this.Width < _minWidthToShowPriceLabel)
            {
                _control.Location = new System.Drawing.Point(0, 0);
                _control.Width = this.Width;
                _control.Height = this.Height;
            }
            else
            {
                _control.Location = new System.Drawing.Point(_priceLeftMargin, 0);
                _control.Width = this.Width - LabelAreaWidth;
                _control.Height = this.Height;
            }
        }

        #region ILocalize Members

        public void Localize()
        {
            // Only the hosted control is localized; the caption keeps whatever LabelText was last
            // set.
            ILocalizable iLocalize = this._control as ILocalizable;
            if (iLocalize != null)
            {
                iLocalize.Localize();
            }
        }

        #endregion

        #region IThemeSupport Members

        public void ThemeChanged()
        {
            (this._control as IThemeSupport)?.ThemeChanged();
            (this._control as IThemeSupport)?.ThemeChanged();

            // Both repaints make the palette brushes, pens and font be read again from the new
            // theme.
            this._control?.Invalidate();
            priceImage.Invalidate();
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            if (disposing)
            {
                // The custom brush is released only on explicit disposal.
                labelTextBrush?.Dispose();
                labelTextBrush = null;
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
