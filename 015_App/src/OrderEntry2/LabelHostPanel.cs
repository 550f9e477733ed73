/*
 * Hosts one content control and paints a label area in front of it, on a BackgroundOverlay added
 * before the content. The label area shows either text with an optional trailing colon or a state
 * image. The content must implement ILabeledButton and IStateImageProvider: its state image picks
 * the frame's brush and pen, and its StateChanged event triggers a repaint. ContentLeft plus
 * ButtonWidth sizes the overlay, and ContentLeft alone sets where the content begins. Below a
 * width of 100 the overlay is hidden and the content fills the panel. Left clicks on the label
 * area go to the content's OnLabelClick, and theme and language changes are passed on to it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Controls2;
using Core2;
using Resources;
using ILabelOwner = AdvancedControls.ILabeledButton;
using IStatefulImage = AdvancedControls.IStateImageProvider;

namespace OrderEntry2
{
    /// <summary>
    /// Wrapper that draws a label or an image in front of the hosted control.
    /// </summary>
    public class LabelHostPanel : UserControl, IPasswordEntry, IThemeable
    {
        #region Fields

        /// <summary>
        /// The hosted control. _labeledControl is the same object seen through ILabelOwner, and
        /// Content sets and clears the two together.
        /// </summary>
        private Control _control;
        private ILabelOwner _labeledControl;
        private BackgroundOverlay panelBorder;
        private AdvancedPictureBox _pictureBox;
        /// <summary>
        /// Set by whichever of LabelText or ButtonImage was assigned last. Text paints a frame and
        /// text; any other value paints the state image.
        /// </summary>
        private LabelType _labelType;
        private bool _border = false;
        /// <summary>
        /// _left is exposed as ButtonWidth and _right as ContentLeft. The overlay width is their
        /// sum, and the content starts at _right.
        /// </summary>
        private int _left;
        /// <summary>
        /// Threshold width, set to 100 by the constructor. When the panel is narrower, the overlay
        /// is hidden and the content covers the whole panel.
        /// </summary>
        private int _width;
        private int _right;
        private int _textOffset;
        private string _suffix;
        private string _toolTip;
        /// <summary>
        /// Owned by this panel: TextColor disposes each replaced brush and Dispose disposes the
        /// last one. Theme brushes are never disposed here.
        /// </summary>
        private SolidBrush _customLabelBrush;
        private IContainer components;

        #endregion

        #region Properties

        /// <summary>
        /// Форма-"нагрузка"
        /// </summary>
        public Control Content
        {
            get
            {
                return _control;
            }
            set
            {
                // The old content is detached before the new one is taken, so a replaced control
                // no longer triggers repaints of this panel.
                if (_control != null)
                {
                    ((IStatefulImage)_labeledControl).StateChanged -= SettingHaveThemeChanged_StateChanged;
                    this.Controls.Remove(_control);
                    _control = null;
                    _labeledControl = null;
                }
                // Assigning null only removes the old control and clears the _control and
                // _labeledControl fields.
                if (value != null)
                {
                    _control = value;
                    // The new control must implement ILabelOwner here and IStateImageProvider for
                    // the subscription below; otherwise the casts throw InvalidCastException.
                    _labeledControl = (ILabelOwner)value;
                    this.Controls.Add(_control);
                    _control.Location = new Point(0, 0);
                    // The panel takes the content's height, and ResizeLabel then sizes the content
                    // to that full height.
                    this.Height = _control.Height;
                    _pictureBox.Height = panelBorder.Height - 1;
                    ((IStatefulImage)_labeledControl).StateChanged += SettingHaveThemeChanged_StateChanged;
                    ResizeLabel();
                }
            }
        }

        /// <summary>
        /// Значение поля wisth надписи
        /// </summary>
        public int ButtonWidth
        {
            get
            {
                return _left;
            }
            set
            {
                // Changing either offset resizes the overlay and repositions the content
                // immediately.
                _left = value;
                ResizeLabel();
            }
        }

        /// <summary>
        /// Всплывающая подсказка
        /// </summary>
        public string ToolTipText
        {
            get
            {
                return _toolTip;
            }
            set
            {
                _toolTip = value;
                patchToolTip(value);
            }
        }

        //  установка курсора для передней части комбобокса
        public Cursor HoverCursor
        {
            get
            {
                return panelBorder.Cursor;
            }
            set
            {
                panelBorder.Cursor = value;
            }
        }

        /// <summary>
        /// Картинка
        /// </summary>
        public Image ButtonImage
        {
            get
            {
                return _pictureBox.Image;
            }
            set
            {
                // A null value is ignored, which leaves the current image and label mode
                // unchanged.
                if (value == null)
                {
                    return;
                }
                _labelType = LabelType.Image;
                _pictureBox.Image = (Image)value;
                _pictureBox.Visible = true;
                ResizeImage();
            }
        }

        private void ResizeImage()
        {
            if (_pictureBox.Image == null)
            {
                return;
            }
            // Centres the image vertically. For example, a 24-pixel box with a 16-pixel image
            // gives offset = ceil(8 / 2.0) = 4. A taller image gives zero or less, which is raised
            // to 1.
            int offset = (int)Math.Ceiling((_pictureBox.Height - _pictureBox.Image.Height) / 2.0);
            if (offset <= 0)
            {
                offset = 1;
            }
            _pictureBox.Top = offset;
            // The box then fills the overlay below the offset, minus 2 pixels: for a 30-pixel
            // overlay, 30 - 4 - 2 = 24.
            _pictureBox.Height = panelBorder.Height - offset - 2;
        }

        public string LabelText
        {
            get
            {
                return _suffix;
            }
            set
            {
                // Null is ignored. Any other value switches to text mode and hides the picture
                // box.
                if (value == null)
                {
                    return;
                }
                _suffix = value;
                _labelType = LabelType.Text;
                _pictureBox.Visible = false;
                panelBorder.Invalidate();
            }
        }

        /// <summary>
        /// Цвет надписи
        /// </summary>
        public Color? TextColor
        {
            get
            {
                return _customLabelBrush?.Color;
            }
            set
            {
                // Null is ignored, so once a custom colour is set, this property cannot reset it
                // to the theme colour.
                if (value != null)
                {
                    _customLabelBrush?.Dispose();
                    _customLabelBrush = new SolidBrush((Color)value);
                    panelBorder.Invalidate();
                }
            }
        }

        /// <summary>
        /// Область, отстоящая вправо
        /// </summary>
        public int ContentLeft
        {
            get
            {
                return _right;
            }
            set
            {
                _right = value;
                ResizeLabel();
            }
        }

        public bool ShowSeparator
        {
            get
            {
                // The constructor sets this to true, so the colon is drawn unless it is switched
                // off.
                return _border;
            }
            set
            {
                _border = value;
                panelBorder.Invalidate();
            }
        }

        private Font LabelFont
        {
            get
            {
                // Looked up on every access instead of being cached.
                return global::AppHost.AppContext2.GetInstance().FontList.GetLabelFont();
            }
        }

        #endregion

        #region Constructors

        public LabelHostPanel()
        {
            // Defaults: empty text, a 100-pixel threshold and the separator colon shown.
            _suffix = "";
            _width = 100;
            _border = true;
            // InitializeComponent sets AutoScaleMode to Font, and the last line of the constructor
            // overrides it to None.
            InitializeComponent();
            InitializePanel();
            InitializePictureBox();
            this.AutoScaleMode = AutoScaleMode.None;
        }

        public LabelHostPanel(Control c)
          : this()
        {
            // Checked before Content is set, so a control without ILabelOwner throws
            // ArgumentException instead of the setter's InvalidCastException.
            if (!(c is ILabelOwner))
            {
                throw new ArgumentException();
            }

            Content = c;
        }
        #endregion

        #region Initialize

        private void InitializePanel()
        {
            panelBorder = new BackgroundOverlay();
            panelBorder.BackColor = Color.Transparent;
            panelBorder.Paint += PanelBorder_Paint;
            panelBorder.MouseDown += PanelBorder_MouseDown;
            // Added before any content. In WinForms an earlier child is higher in the z-order, so
            // the overlay paints above the part of the content it overlaps.
            this.Controls.Add(panelBorder);
        }

        private void InitializePictureBox()
        {
            _pictureBox = new AdvancedPictureBox();
            _pictureBox.Visible = false;
            // Starts at (4, 1) inside the overlay; ResizeImage later moves its top to centre the
            // image.
            _pictureBox.Top = 1;
            _pictureBox.Left = 4;
            // Clicks on the picture box use the same handler, so the image acts like the rest of
            // the label area.
            _pictureBox.MouseDown += PanelBorder_MouseDown;
            panelBorder.Controls.Add(_pictureBox);
        }

        private void InitializeComponent()
        {
            components = new Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }

        #endregion

        private void PanelBorder_MouseDown(object sender, MouseEventArgs e)
        {
            // Only the left button is forwarded, and the repaint afterwards picks up any state
            // change the click caused.
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            _labeledControl?.OnLabelClick();
            panelBorder.Invalidate();
        }

        #region Handlers

        private void PanelBorder_Paint(object sender, PaintEventArgs e)
        {
            // Nothing is painted until ButtonWidth is positive and content is attached.
            if (this._left <= 0 || _labeledControl == null)
            {
                return;
            }

            // The content's current state image drives both branches: in text mode it only selects
            // colours, and in image mode it is drawn.
            Image img = ((IStatefulImage)_labeledControl).GetCurrentImage();

            // Spans the whole label area, with the same ContentLeft + ButtonWidth width as the
            // overlay.
            Rectangle rect = new Rectangle(0, 0, this.ContentLeft + this._left, this.Height);

            if (_labelType == LabelType.Text)
            {
                Brush br = AppContext2.Instance.ThemeColors.Brushes.TextBoxBackgroundBrush;
                Pen pen = AppContext2.Instance.ThemeColors.Brushes.InputBorderPen;
                // Images are compared by reference with AdvancedTextBox's shared state images, and
                // any other image keeps the normal background and border. The error state reuses
                // the active background with the error pen.
                if (img == AdvancedTextBox.disabledStateImage)
                {
                    br = AppContext2.Instance.ThemeColors.Brushes.TextBoxBackgroundDisabledBrush;
                    pen = AppContext2.Instance.ThemeColors.Brushes.InputBorderDisabledPen;
                }
                else if (img == AdvancedTextBox.editingStateImage)
                {
                    br = AppContext2.Instance.ThemeColors.Brushes.TextBoxBackgroundActiveBrush;
                    pen = AppContext2.Instance.ThemeColors.Brushes.InputBorderActivePen;
                }
                else if (img == AdvancedTextBox.hoverStateImage)
                {
                    br = AppContext2.Instance.ThemeColors.Brushes.TextBoxBackgroundHoverBrush;
                    pen = AppContext2.Instance.ThemeColors.Brushes.InputBorderHoverPen;
                }
                else if (img == AdvancedTextBox.errorStateImage)
                {
                    br = AppContext2.Instance.ThemeColors.Brushes.TextBoxBackgroundActiveBrush;
                    pen = AppContext2.Instance.ThemeColors.Brushes.InputBorderErrorPen;
                }

                // The frame is shrunk by the pen width so its right and bottom edges stay inside
                // the area: a 1-pixel pen on a 100 x 25 area draws a 99 x 24 frame.
                ThemeManager.DrawButtonFrame(e.Graphics, br, pen, new Rectangle(rect.X, rect.Y, rect.Width - (int)pen.Width, rect.Height - (int)pen.Width), (Image)null, AdvancedButtonGroupLocation.Single, true, 7);
                // A colour set through TextColor replaces the theme's foreground brush for both
                // the text and the colon.
                SolidBrush brush = (_customLabelBrush != null) ? _customLabelBrush : AppContext2.Instance.ThemeColors.Brushes.TextBoxForegroundBrush;
                e.Graphics.DrawString(LabelText, this.LabelFont, brush, 3 + this._textOffset, this._labeledControl.TopTextOffset);
                if (_border)
                {
                    // The colon is right-aligned so it ends at ContentLeft, where the content
                    // starts: a 4-pixel-wide colon with ContentLeft 80 is drawn at x 76.
                    float grad = (float)e.Graphics.MeasureString(":", this.LabelFont).Width;
                    e.Graphics.DrawString(":", this.LabelFont, brush, ContentLeft - grad, _labeledControl.TopTextOffset);
                }
                return;
            }
            // Image mode draws the state image across the whole label area, and the picture box,
            // when visible, paints above it as a child of the overlay.
            ThemeManager.DrawButtonImage(e.Graphics, img, rect, AdvancedButtonGroupLocation.Single, false);
        }

        private void SettingHaveThemeChanged_StateChanged(object sender, EventArgs e)
        {
            // Only the overlay is repainted, because only the label's colours and image follow the
            // content's state.
            panelBorder.Invalidate();
        }

        #endregion

        #region Dubbing

        /// <summary>
        /// Всплывающая подсказка
        /// </summary>
        /// <param name="toolTip"></param>
        private void patchToolTip(string toolTip)
        {
            if (panelBorder != null)
            {
                // The same tooltip is set on both the overlay and the picture box, since the
                // picture box covers part of the overlay.
                TooltipTypes.ToolTipR.Instance().SetToolTip(panelBorder, toolTip, false, false);
            }
            if (_pictureBox != null)
            {
                TooltipTypes.ToolTipR.Instance().SetToolTip(_pictureBox, toolTip, false, false);
            }
        }

        /// <summary>
        /// Изменение размеров
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            panelBorder.Location = new Point(0, 0);
            // Below the threshold the label area is hidden, and ResizeLabel then stretches the
            // content over the whole width.
            panelBorder.Visible = Width >= _width;
            ResizeLabel();
        }

        /// <summary>
        /// Установка размеров обертки
        /// </summary>
        private void ResizeLabel()
        {
            // Before Content is set only the overlay is sized.
            panelBorder.Size = new Size(ContentLeft + _left, this.Height);
            panelBorder.Invalidate();
            if (_control == null)
            {
                return;
            }
            // Worked example with ContentLeft 80, ButtonWidth 20 and Width 300: the overlay is 100
            // wide, and the content sits at x 80 and is 220 wide. With Width 90, under the
            // threshold, the content is at x 0 and 90 wide.
            if (Width < _width)
            {
                _control.Location = new Point(0, 0);
                _control.Width = Width;
                _control.Height = Height;
            }
            else
            {
                // _right and ContentLeft are the same field, so the content's left edge and the
                // width subtracted always agree.
                _control.Location = new Point(_right, 0);
                _control.Width = Width - ContentLeft;
                _control.Height = Height;
            }
        }

        /// <summary>
        /// Смена языка
        /// </summary>
        public void Localize()
        {
            // Only the content is localized; the label text itself is not translated here.
            if (_control is IPasswordEntry)
            {
                ((IPasswordEntry)_control).Localize();
            }
        }

        /// <summary>
        /// Обновить информацию о смене темы.
        /// </summary>
        public void ThemeChanged()
        {
            (_labeledControl as IThemeable)?.ThemeChanged();
            (_control as IThemeable)?.ThemeChanged();
            // Both the content and the overlay repaint, because the overlay reads theme brushes
            // and pens at paint time.
            _control?.Invalidate();
            panelBorder.Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // The custom brush is disposed only on an explicit Dispose, not on the finalizer path.
            if (disposing)
            {
                _customLabelBrush?.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
