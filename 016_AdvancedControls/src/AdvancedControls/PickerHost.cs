/*
 * Implements a singleton popup colour picker with two modes. One mode shows fixed swatch grids: an
 * RGB palette, a recent-colour column and a grayscale strip. The other mode shows a
 * saturation/brightness square and a hue bar. An opacity bar is shared by both modes. BuildLayout
 * computes every rectangle and pre-renders the swatch bitmaps. The mouse handlers then turn cursor
 * positions into colours, and SyncSelectors turns a colour back into slider positions. Two colour
 * fields drive everything: DisplayedColor is the live preview and SelectedColor is the committed
 * choice. HideForm reports the result to the ColorSelected callback and records it among the
 * recent colours.
 */
using System;
using Interop;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using App.Runtime;
using App.Shared;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace AdvancedControls
{
    /// <summary>
    /// Popup colour dialog reached only through the static Instance property, because the
    /// constructor is private.
    /// </summary>
    [ComponentName("AdvancedColorDialog")]
    public class PickerHost : AdvancedPopupForm
    {
        /// <summary>
        /// Cell rectangle (12x12, in client coordinates) under the cursor in swatch mode. It is
        /// Rectangle.Empty when no cell is hovered, and the paint and mouse-up code test for that.
        /// </summary>
        private Rectangle hoverCell;
        /// <summary>
        /// Copy of the last hovered cell. OnMouseMove skips hover recalculation while the cursor
        /// stays inside it.
        /// </summary>
        private Rectangle lastHoverCell;
        private Rectangle paletteRect;
        private Rectangle recentRect;
        private Rectangle grayscaleRect;
        private Rectangle hueBarRect;
        private Rectangle hueSliderTrack;
        private Rectangle saturationBrightnessRect;
        private Rectangle opacityBarRect;
        private Rectangle opacitySliderRect;
        private Rectangle opacitySliderTrack;
        private Rectangle previewRect;
        private Rectangle toolbarGapRect;
        /// <summary>
        /// Latest cursor position in client coordinates, updated on mouse down and on every move.
        /// </summary>
        private Point cursorPoint;
        /// <summary>
        /// Where the current drag started. A drag updates a slider only while this point lies in
        /// that slider's bar, so a click on a slider handle moves this point onto the bar's origin.
        /// </summary>
        private Point mouseDownPoint;

        /// <summary>
        /// Starting bounds only; BuildLayout recomputes this to cover the recent column, the
        /// palette and the grayscale strip.
        /// </summary>
        private Rectangle paletteArea = new Rectangle(14, 12, 241, 219);
        /// <summary>
        /// Whole-form rectangle used to reset the clip while painting; BuildLayout sets its size to
        /// the form size.
        /// </summary>
        private Rectangle clientArea = new Rectangle(0, 0, 0, 0);
        /// <summary>
        /// Only the Y coordinate varies after layout: it is the hue slider's vertical position, set
        /// by dragging or by SyncSelectors.
        /// </summary>
        private Rectangle hueSliderRect = new Rectangle(0, 0, 20, 7);
        /// <summary>
        /// Position of the marker inside the saturation/brightness square, in client coordinates.
        /// </summary>
        private Point saturationBrightnessPoint = new Point(250, 20);
        /// <summary>
        /// Pure-hue fill painted under the saturation/brightness image, so the square shows the
        /// currently selected hue.
        /// </summary>
        private SolidBrush hueBrush = new SolidBrush(Color.White);
        private Pen previewInnerPen = new Pen(Color.FromArgb(255, 255, 255));
        /// <summary>
        /// Fill used for the preview box; both colour properties keep it in step with their value.
        /// </summary>
        private SolidBrush previewBrush = new SolidBrush(Color.Empty);
        private SolidBrush cellBrush = new SolidBrush(Color.Black);
        private Pen borderPen = new Pen(Color.Empty);
        private Pen hoverPen = new Pen(Color.Empty);


        /// <summary>
        /// Swatch cell pitch in pixels. The arithmetic below repeats the literal 12 instead of
        /// using these constants.
        /// </summary>
        private const int CellWidth = 12;

        private const int CellHeight = 12;

        /// <summary>
        /// Number of 6x6 colour blocks in the palette, each block stepping the red channel. Layout
        /// code assumes it is even, half per row.
        /// </summary>
        private int blockCount = 6;

        /// <summary>
        /// Cells per side of each palette block. The green and blue steps divide 255 by (blockSize
        /// - 1), so it must be at least 2.
        /// </summary>
        private int blockSize = 6;

        /// <summary>
        /// Maximum number of recent colours and also the number of palette rows: 2 * 6 = 12.
        /// </summary>
        private int recentCapacity;

        private int paletteColumns;

        private int paletteHeight;

        private int paletteWidth;

        /// <summary>
        /// Degrees of hue per pixel of the hue bar. The other three steps below are percent or
        /// alpha units per pixel, and all four are filled in by BuildLayout.
        /// </summary>
        private double hueStep;

        private double brightnessStep;

        private double saturationStep;

        private double opacityStep;

        private Image hueBarImage;

        private Image saturationBrightnessImage;

        private Image hueSliderImage;

        private Image opacitySliderImage;

        private Image pointBlackImage;

        private Image pointWhiteImage;

        /// <summary>
        /// Marker image currently drawn in the saturation/brightness square. It is null when no
        /// marker should be drawn, for example while the cursor is outside the square.
        /// </summary>
        private Image pointImage;

        private Image opacityImage;

        private Image previewOpaqueImage;

        private Image previewTransparentImage;

        /// <summary>
        /// Pre-rendered swatch bitmaps. Hover and click look up colours by reading a pixel one in
        /// from the hovered cell's corner, which avoids the 1-pixel border.
        /// </summary>
        private Bitmap paletteBitmap;

        private Bitmap recentBitmap;

        private Bitmap grayscaleBitmap;

        /// <summary>
        /// Callback supplied by ShowForm from the ColorEntry owner. HideForm invokes it with the
        /// final colour.
        /// </summary>
        public ColorChangedHandler ColorSelected;

        /// <summary>
        /// Colour currently previewed, whether hovered, dragged or typed; it may differ from the
        /// committed SelectedColor.
        /// </summary>
        private Color displayedColor = Color.Empty;

        private Color DisplayedColor
        {
            get
            {
                return this.displayedColor;
            }
            // Besides storing the value, pushes the R, G and B channels into the three numeric
            // inputs and repaints the whole form. Every assignment is therefore a full refresh.
            set
            {
                this.displayedColor = value;
                this.previewBrush.Color = value;
                this.redInput.Value = this.displayedColor.R;
                this.greenInput.Value = this.displayedColor.G;
                this.blueInput.Value = this.displayedColor.B;
                this.Refresh();
            }
        } 

        private Color selectedColor = Color.Empty;

        private Color SelectedColor
        {
            get
            {
                return this.selectedColor;
            }
            // Stores the committed colour and updates the preview fill, but unlike DisplayedColor
            // it leaves the numeric inputs alone.
            set
            {
                this.selectedColor = value;
                this.previewBrush.Color = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Current mode. With cjw the swatch grids are painted and hit-tested; with cjv the
        /// saturation/brightness square and hue bar are.
        /// </summary>
        private SelectionMode selectionMode = SelectionMode.cjw;

        private static PickerHost instance;

        private bool pipetteActive;

        /// <summary>
        /// Recent colours, oldest first; RenderRecentColors draws them newest at the top.
        /// </summary>
        private List<Color> recentColors = new List<Color>();

        /// <summary>
        /// Drives screen sampling while the pipette is on. BuildLayout sets it to 33 ms and wires
        /// the tick.
        /// </summary>
        private Timer pipetteTimer = new Timer();

        private IContainer components;

        private AdvancedButton modeSwitchButton;

        private AdvancedButton pipetteButton;

        private AdvancedButton emptyColorButton;

        private NumericControl redInput;

        private NumericControl greenInput;

        private NumericControl blueInput;

        private AdvancedLabel redLabel;

        private AdvancedLabel greenLabel;

        private AdvancedLabel blueLabel;

        /// <summary>
        /// Lazily creates the dialog and recreates it after disposal, so callers always get a
        /// usable form.
        /// </summary>
        public static PickerHost Instance
        {
            get
            {
                if (PickerHost.instance == null || PickerHost.instance.IsDisposed)
                {
                    PickerHost.instance = new PickerHost();
                }
                return PickerHost.instance;
            }
        }

        public bool PipetteActive
        {
            get
            {
                return this.pipetteActive;
            }
            // Keeps the pipette button's checked state and PassThroughOutside in step with the
            // flag. Only turning the pipette off stops the timer; OnPipetteClick is what starts
            // it.
            set
            {
                this.pipetteButton.Checked = (this.pipetteActive = value);
                this.PassThroughOutside = this.pipetteActive;
                if (!value)
                {
                    this.pipetteTimer.Stop();
                }
            }
        } 

        /// <summary>
        /// Order matters here. InitializeComponent must create the child controls first, because
        /// ThemeChanged and Localize only finish their work when the buttons exist. BuildLayout
        /// must run before any paint, since it positions those controls and allocates the bitmaps
        /// OnPaint draws.
        /// </summary>
        private PickerHost()
        {
            this.InitializeComponent();
            base.KeyPreview = true;
            base.HasCaption = false;
            base.DrawThemeFooter = false;
            NumericControl input = this.redInput;
            Font font;
            this.greenInput.Font = (font = (this.blueInput.Font = ThemeManager.Instance.ThemeState.DefaultFont));
            input.Font = font;
            this.redInput.HideUpDownButtons();
            this.greenInput.HideUpDownButtons();
            this.blueInput.HideUpDownButtons();
            this.ThemeChanged();
            this.Localize();
            this.BuildLayout();
        }

        /// <summary>
        /// Reloads the themed images every time. The button images, pens, back colour and input
        /// themes are applied only after the child controls exist; before that the method returns
        /// early.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            this.saturationBrightnessImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.ColorPicker.colorHue.png", false);
            this.hueSliderImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.ColorPicker.rainbowSelector.png", false);
            this.opacitySliderImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.ColorPicker.opacitySelector.png", false);
            this.pointBlackImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.ColorPicker.cpPointBlack_8x8.gif", false);
            this.pointWhiteImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.ColorPicker.cpPointWhite_8x8.gif", false);
            this.previewOpaqueImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.ColorPicker.21x16_colorOpacity.png", false);
            this.previewTransparentImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.ColorPicker.21x16_colorOpacity0.png", false);
            this.opacityImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.ColorPicker.opacity.png", false);
            if (this.emptyColorButton == null)
            {
                return;
            }
            this.emptyColorButton.ThemeImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.ColorPicker.iconColorCancel_default.png", false);
            this.emptyColorButton.ThemeImageCheked = ThemeManager.Instance.ActiveTheme.GetBitmap("components.ColorPicker.iconColorCancel_default.png", false);
            this.modeSwitchButton.ThemeImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.ColorPicker.iconColorModeSwither_default.png", false);
            this.modeSwitchButton.ThemeImageCheked = ThemeManager.Instance.ActiveTheme.GetBitmap("components.ColorPicker.iconColorModeSwither_active.png", false);
            this.pipetteButton.ThemeImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.ColorPicker.iconColorPicker_default.png", false);
            this.pipetteButton.ThemeImageCheked = ThemeManager.Instance.ActiveTheme.GetBitmap("components.ColorPicker.iconColorPicker_active.png", false);
            this.hoverPen.Color = ThemeManager.Instance.ActiveTheme.Colors.AdvancedColorDialog_Pen_HoverColor;
            this.borderPen.Color = ThemeManager.Instance.ActiveTheme.Colors.ColorDialog_BorderPaletteColor;
            base.BackColor = ThemeManager.Instance.ActiveTheme.Colors.Window_BackgroundColor;
            this.redInput.ThemeChanged();
            this.greenInput.ThemeChanged();
            this.blueInput.ThemeChanged();
            base.Refresh();
        }

        /// <summary>
        /// Computes all geometry from blockCount = 6 and blockSize = 6. The recent column holds 12
        /// rows and the palette is 18 columns by 12 rows, which is 216 by 144 pixels. Resulting
        /// rectangles: recentRect (14,42,13,145), paletteRect (37,42,217,145), grayscaleRect
        /// (14,197,241,13), paletteArea (14,42,242,169), the saturation/brightness square
        /// (14,42,220,169), the hue bar (244,42,10,169) and the opacity bar (14,220,242,10). The
        /// form comes out 266 by 242 pixels.
        /// </summary>
        private void BuildLayout()
        {
            this.recentCapacity = 2 * this.blockSize;
            this.paletteColumns = this.blockCount / 2 * this.blockSize;
            this.paletteHeight = this.recentCapacity * 12;
            this.paletteWidth = this.paletteColumns * 12;
            this.previewRect.X = 14;
            this.previewRect.Y = 12;
            this.previewRect.Width = 25;
            this.previewRect.Height = 20;
            this.recentRect.X = this.previewRect.X;
            this.recentRect.Y = this.previewRect.Y + this.previewRect.Height + 10;
            this.recentRect.Width = 13;
            this.recentRect.Height = this.paletteHeight + 1;
            this.paletteRect.X = this.recentRect.X + this.recentRect.Width + 10;
            this.paletteRect.Y = this.recentRect.Y;
            this.paletteRect.Width = this.paletteWidth + 1;
            this.paletteRect.Height = this.paletteHeight + 1;
            this.grayscaleRect.X = this.recentRect.X;
            this.grayscaleRect.Y = this.recentRect.Y + this.recentRect.Height + 10;
            this.grayscaleRect.Width = this.paletteRect.Width + this.recentRect.Width + 10 + 1;
            this.grayscaleRect.Height = 13;
            this.paletteArea.X = this.previewRect.X;
            this.paletteArea.Y = this.recentRect.Y;
            this.paletteArea.Width = this.recentRect.Width + 10 + this.paletteRect.Width + 2;
            this.paletteArea.Height = this.recentRect.Height + 10 + this.grayscaleRect.Height + 1;
            this.saturationBrightnessRect.X = this.recentRect.X;
            this.saturationBrightnessRect.Y = this.recentRect.Y;
            this.saturationBrightnessRect.Width = this.paletteRect.Width + 3;
            this.saturationBrightnessRect.Height = this.paletteArea.Height;
            this.hueBarRect.X = this.saturationBrightnessRect.X + this.saturationBrightnessRect.Width + 10;
            this.hueBarRect.Y = this.saturationBrightnessRect.Y;
            this.hueBarRect.Width = 10;
            this.hueBarRect.Height = this.saturationBrightnessRect.Height;
            // The slider is wider than the bar (18 versus 10) and starts 4 pixels to its left, so
            // it overhangs both sides.
            this.hueSliderRect.X = this.hueBarRect.X - 4;
            this.hueSliderRect.Width = 18;
            this.hueSliderRect.Height = 7;
            // The track extends 3 pixels above the bar and 4 below it (height 169 + 7). A 7-pixel
            // handle drawn centred on its Y can then reach both ends and still be hit-tested.
            this.hueSliderTrack.X = this.hueSliderRect.X;
            this.hueSliderTrack.Y = this.hueBarRect.Y - 3;
            this.hueSliderTrack.Width = this.hueSliderRect.Width;
            this.hueSliderTrack.Height = this.hueBarRect.Height + 7;
            this.opacityBarRect.X = this.grayscaleRect.X;
            this.opacityBarRect.Y = this.grayscaleRect.Y + this.grayscaleRect.Height + 10;
            this.opacityBarRect.Width = this.paletteArea.Width;
            this.opacityBarRect.Height = 10;
            this.opacitySliderRect.X = this.opacityBarRect.X;
            this.opacitySliderRect.Y = this.opacityBarRect.Y - 4;
            this.opacitySliderRect.Width = 7;
            this.opacitySliderRect.Height = 18;
            // Same idea horizontally. The track is 3 pixels left of the bar and 7 pixels wider: X
            // 11, width 249.
            this.opacitySliderTrack.X = this.opacitySliderRect.X - 3;
            this.opacitySliderTrack.Y = this.opacitySliderRect.Y;
            this.opacitySliderTrack.Width = this.opacityBarRect.Width + 7;
            this.opacitySliderTrack.Height = this.opacitySliderRect.Height;
            base.Width = this.paletteRect.X + this.paletteRect.Width + 12;
            base.Height = this.opacityBarRect.Y + this.opacityBarRect.Height + 12;
            this.clientArea.Width = base.Width;
            this.clientArea.Height = base.Height;
            // Each step maps pixel offsets to units over the last usable pixel, hence the -1. Hue
            // is 360/168 ≈ 2.143 degrees per pixel, brightness 100/168 ≈ 0.595 percent, saturation
            // 100/219 ≈ 0.457 percent and opacity 255/241 ≈ 1.058 alpha units.
            this.hueStep = 360.0 / (double)(this.hueBarRect.Height - 1);
            this.brightnessStep = 100.0 / (double)(this.saturationBrightnessRect.Height - 1);
            this.saturationStep = 100.0 / (double)(this.saturationBrightnessRect.Width - 1);
            this.opacityStep = 255.0 / (double)(this.opacityBarRect.Width - 1);
            this.emptyColorButton.Location = new Point(this.previewRect.X + this.previewRect.Width + 5, this.previewRect.Y);
            this.redInput.Tag = "R";
            this.greenInput.Tag = "G";
            this.blueInput.Tag = "B";
            // The toolbar row is laid out left to right from the empty-colour button: label,
            // input, label, input, label, input, then the pipette and mode buttons 5 pixels apart.
            // Each position depends on the width of the control before it.
            this.redLabel.Location = new Point(this.emptyColorButton.Location.X + this.emptyColorButton.Width + 2, this.emptyColorButton.Location.Y + 3);
            this.redInput.Location = new Point(this.redLabel.Location.X + this.redLabel.Width, this.emptyColorButton.Location.Y);
            this.greenLabel.Location = new Point(this.redInput.Location.X + this.redInput.Width, this.redLabel.Location.Y);
            this.greenInput.Location = new Point(this.greenLabel.Location.X + this.greenLabel.Width, this.emptyColorButton.Location.Y);
            this.blueLabel.Location = new Point(this.greenInput.Location.X + this.greenInput.Width, this.redLabel.Location.Y);
            this.blueInput.Location = new Point(this.blueLabel.Location.X + this.blueLabel.Width, this.emptyColorButton.Location.Y);
            this.pipetteButton.AutoCheckOnClick = true;
            this.pipetteButton.Location = new Point(this.blueInput.Location.X + this.blueInput.Width + 5, this.blueInput.Location.Y);
            this.modeSwitchButton.AutoCheckOnClick = true;
            this.modeSwitchButton.Location = new Point(this.pipetteButton.Location.X + this.pipetteButton.Width + 5, this.pipetteButton.Location.Y);
            // Strip between the empty-colour button and the pipette button, above the swatches.
            // OnMouseMove leaves the preview alone while the cursor is here.
            this.toolbarGapRect.X = this.emptyColorButton.Right;
            this.toolbarGapRect.Y = 0;
            this.toolbarGapRect.Width = this.pipetteButton.Location.X - this.toolbarGapRect.X;
            this.toolbarGapRect.Height = this.paletteArea.Y;
            this.pipetteTimer.Tick += this.OnPipetteTick;
            this.pipetteTimer.Interval = 33;
            // Palette layout: each outer pass draws one 6x6 block whose red rises by 255/5 = 51
            // per block. Inside a block, green rises 51 per column and blue 51 per row. Blocks 0
            // to 2 sit side by side at y = 0 with x = 72 * i; blocks 3 to 5 sit at y = 72.
            this.paletteBitmap = new Bitmap(this.paletteRect.Width, this.paletteRect.Height);
            Graphics graphics = Graphics.FromImage(this.paletteBitmap);
            int red = 0;
            int green = 0;
            int blue = 0;
            int x = 0;
            int y = 0;
            for (int i = 0; i < this.blockCount; i++)
            {
                for (int j = 0; j < this.blockSize; j++)
                {
                    for (int k = 0; k < this.blockSize; k++)
                    {
                        this.cellBrush.Color = Color.FromArgb(red, green, blue);
                        graphics.FillRectangle(this.cellBrush, new Rectangle(x + 1, y + 1, 11, 11));
                        graphics.DrawRectangle(this.borderPen, new Rectangle(x, y, 12, 12));
                        green += 255 / (this.blockSize - 1);
                        x += 12;
                    }
                    blue = 255 / (this.blockSize - 1) * (j + 1);
                    green = 0;
                    // After each row, x returns to the left edge of the current block: 72 * i for
                    // the top-row blocks and 72 * (i - 3) for the bottom-row ones.
                    x = ((i <= this.blockCount / 2 - 1) ? (12 * this.blockSize * i) : (12 * this.blockSize * (i - this.blockCount / 2)));
                    y += 12;
                }
                blue = 0;
                red += 255 / (this.blockCount - 1);
                // Next block origin. For example, after block 1 (i < 2) it is (144, 0). After
                // block 2 the bottom row begins at (0, 72), and after block 3 it is (72, 72).
                y = ((i < this.blockCount / 2 - 1) ? 0 : (12 * this.blockSize));
                x = ((i < this.blockCount / 2 - 1) ? (12 * this.blockSize * (i + 1)) : (12 * this.blockSize * (i - (this.blockCount / 2 - 1))));
            }
            this.RenderRecentColors();
            this.grayscaleBitmap = new Bitmap(this.grayscaleRect.Width, this.grayscaleRect.Height);
            graphics = Graphics.FromImage(this.grayscaleBitmap);
            int grayX = 0;
            int grayY = 0;
            int grayStart = 0;
            int grayBlue = grayStart;
            int grayGreen = grayStart;
            int grayRed = grayStart;
            // 242 / 12 gives 20 gray cells, stepping by 255 / 19 = 13 per cell: levels 0, 13, 26
            // and so on up to 234 for cell 18. The branch below forces the final cell to 255 so
            // the strip ends in pure white.
            int cellCount = this.paletteArea.Width / 12;
            for (int l = 0; l < cellCount; l++)
            {
                this.cellBrush.Color = Color.FromArgb(grayRed, grayGreen, grayBlue);
                graphics.FillRectangle(this.cellBrush, new Rectangle(grayX + 1, grayY + 1, 11, 11));
                graphics.DrawRectangle(this.borderPen, new Rectangle(grayX, grayY, 12, 12));
                grayX += 12;
                int nextLevel = grayBlue + 255 / (cellCount - 1);
                grayBlue = (grayGreen = (grayRed = nextLevel));
                if (l == cellCount - 2)
                {
                    int lastLevel = 255;
                    grayBlue = (grayGreen = (grayRed = lastLevel));
                }
            }
            this.hueBarImage = new Bitmap(this.hueBarRect.Width, this.hueBarRect.Height);
            graphics = Graphics.FromImage(this.hueBarImage);
            // Draws horizontal lines from the bottom of the bar upward, with hue = (height - y) /
            // height * 360. Red sits at the bottom and hue grows toward the top, matching the 360
            // - offset * hueStep mapping used when reading the slider.
            float step = (float)this.hueBarRect.Height / 360f;
            for (float lineY = (float)this.hueBarRect.Height; lineY > 0f; lineY -= step)
            {
                graphics.DrawLine(new Pen(PickerHost.HsbToColor((double)((float)this.hueBarRect.Height - lineY) / (double)this.hueBarRect.Height * 360.0, 100.0, 100.0, 255)), 0f, lineY, (float)this.hueBarRect.Width, lineY);
            }
            graphics.DrawRectangle(this.borderPen, 0, 0, this.hueBarRect.Width - 1, this.hueBarRect.Height - 1);
        }

        /// <summary>
        /// Sets the three button tooltips from the theme's text table, and only once the buttons
        /// exist.
        /// </summary>
        public override void Localize()
        {
            base.Localize();
            if (this.emptyColorButton == null)
            {
                return;
            }
            this.emptyColorButton.Tooltip = ThemeManager.Instance.LookupText("UserControl.AdvancedColorDialog.butColorEmpty.ToolTip");
            this.modeSwitchButton.Tooltip = ThemeManager.Instance.LookupText("UserControl.AdvancedColorDialog.butModeSwitch.ToolTip");
            this.pipetteButton.Tooltip = ThemeManager.Instance.LookupText("UserControl.AdvancedColorDialog.butPipette.ToolTip");
        }

        /// <summary>
        /// Each area is drawn under its own clip. The preview first draws an opaque or transparent
        /// backdrop image, chosen by alpha 0, then the possibly translucent preview fill over it.
        /// The opacity bar and slider are shared; after that only the current mode's area is
        /// painted.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics graphics = e.Graphics;
            graphics.SetClip(this.previewRect);
            graphics.DrawImage((this.DisplayedColor.A == 0) ? this.previewTransparentImage : this.previewOpaqueImage, this.previewRect.X + 2, this.previewRect.Y + 2);
            graphics.FillRectangle(this.previewBrush, this.previewRect);
            graphics.DrawRectangle(this.borderPen, this.previewRect.X, this.previewRect.Y, this.previewRect.Width - 1, this.previewRect.Height - 1);
            graphics.DrawRectangle(this.previewInnerPen, this.previewRect.X + 1, this.previewRect.Y + 1, this.previewRect.Width - 3, this.previewRect.Height - 3);
            graphics.Clip = new Region(this.opacitySliderTrack);
            graphics.DrawImage(this.opacityImage, this.opacityBarRect);
            // The handle image is shifted 3 pixels left so it centres on opacitySliderRect.X, the
            // value position.
            graphics.DrawImage(this.opacitySliderImage, new Rectangle(this.opacitySliderRect.X - 3, this.opacitySliderRect.Y, this.opacitySliderRect.Width, this.opacitySliderRect.Height));
            if (this.selectionMode == SelectionMode.cjw)
            {
                graphics.Clip = new Region(this.paletteArea);
                graphics.DrawImageUnscaled(this.recentBitmap, this.recentRect);
                graphics.DrawImageUnscaled(this.paletteBitmap, this.paletteRect);
                graphics.DrawImageUnscaled(this.grayscaleBitmap, this.grayscaleRect);
                // The hover outline is drawn only while the cursor is over one of the three grids,
                // so a stale hoverCell is not outlined elsewhere.
                if (this.paletteRect.Contains(this.cursorPoint) || this.recentRect.Contains(this.cursorPoint) || this.grayscaleRect.Contains(this.cursorPoint))
                {
                    graphics.DrawRectangle(this.hoverPen, this.hoverCell);
                    return;
                }
            }
            else if (this.selectionMode == SelectionMode.cjv)
            {
                graphics.Clip = new Region(this.saturationBrightnessRect);
                // The hue fill goes under the overlay image, and together they form the
                // saturation/brightness square.
                graphics.FillRectangle(this.hueBrush, this.saturationBrightnessRect);
                graphics.DrawImage(this.saturationBrightnessImage, this.saturationBrightnessRect);
                if (this.pointImage != null)
                {
                    // Offset by 4 so the marker image centres on the stored point.
                    graphics.DrawImageUnscaled(this.pointImage, this.saturationBrightnessPoint.X - 4, this.saturationBrightnessPoint.Y - 4);
                }
                graphics.Clip = new Region(this.clientArea);
                graphics.DrawRectangle(this.borderPen, this.saturationBrightnessRect.X, this.saturationBrightnessRect.Y, this.saturationBrightnessRect.Width - 1, this.saturationBrightnessRect.Height - 1);
                graphics.DrawImage(this.hueBarImage, this.hueBarRect);
                // Drawn 3 pixels higher so the 7-pixel handle centres on hueSliderRect.Y.
                graphics.DrawImage(this.hueSliderImage, new Rectangle(this.hueSliderRect.X, this.hueSliderRect.Y - 3, this.hueSliderRect.Width, this.hueSliderRect.Height));
                graphics.DrawRectangle(this.borderPen, this.hueBarRect.X, this.hueBarRect.Y, this.hueBarRect.Width - 1, this.hueBarRect.Height - 1);
            }
        }

        /// <summary>
        /// Records the press point and, when it lands on a draggable area, confines the cursor with
        /// Cursor.Clip until OnMouseUp releases it. In the square the cursor is held inside the
        /// square. For the hue and opacity bars it is held to exactly the bar's span: track Y + 3
        /// with height - 7, and track X + 3 with width - 7.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            this.mouseDownPoint.X = e.X;
            this.mouseDownPoint.Y = e.Y;
            this.cursorPoint.X = e.X;
            this.cursorPoint.Y = e.Y;
            if (this.selectionMode == SelectionMode.cjv)
            {
                // Slightly enlarged hit area so clicks on the hue handle overhanging the bar are
                // still handled.
                Rectangle rectangle = new Rectangle(this.paletteArea.X, this.paletteArea.Y - 3, this.paletteArea.Width + 6, this.paletteArea.Height + 11);
                if (rectangle.Contains(this.cursorPoint))
                {
                    if (this.saturationBrightnessRect.Contains(e.Location))
                    {
                        Cursor.Clip = new Rectangle(base.PointToScreen(new Point(this.saturationBrightnessRect.X, this.saturationBrightnessRect.Y)), new Size(this.saturationBrightnessRect.Width, this.saturationBrightnessRect.Height));
                    }
                    else if (this.hueBarRect.Contains(e.Location) || new Rectangle(this.hueSliderRect.X - 2, this.hueSliderRect.Y - 5, this.hueSliderRect.Width + 4, this.hueSliderRect.Height + 4).Contains(e.Location))
                    {
                        // Clicking the handle outside the bar moves mouseDownPoint onto the bar
                        // origin. That satisfies the drag test in OnMouseMove without jumping the
                        // hue.
                        if (!this.hueBarRect.Contains(e.Location))
                        {
                            this.mouseDownPoint.X = this.hueBarRect.X;
                            this.mouseDownPoint.Y = this.hueBarRect.Y;
                        }
                        else
                        {
                            this.UpdateHueAndSaturation();
                        }
                        Cursor.Clip = new Rectangle(base.PointToScreen(new Point(this.hueSliderTrack.X, this.hueSliderTrack.Y + 3)), new Size(this.hueSliderTrack.Width, this.hueSliderTrack.Height - 7));
                    }
                }
            }
            // Opacity is handled in both modes, with the same trick of moving mouseDownPoint onto
            // the bar for a handle-only click.
            if (this.opacityBarRect.Contains(e.Location) || new Rectangle(this.opacitySliderRect.X - 5, this.opacitySliderRect.Y - 2, this.opacitySliderRect.Width + 4, this.opacitySliderRect.Height + 4).Contains(e.Location))
            {
                if (!this.opacityBarRect.Contains(e.Location))
                {
                    this.mouseDownPoint.X = this.opacityBarRect.X;
                    this.mouseDownPoint.Y = this.opacityBarRect.Y;
                }
                else
                {
                    this.UpdateOpacityFromCursor();
                }
                Cursor.Clip = new Rectangle(base.PointToScreen(new Point(this.opacitySliderTrack.X + 3, this.opacitySliderTrack.Y)), new Size(this.opacitySliderTrack.Width - 7, this.opacitySliderTrack.Height));
            }
        }

        /// <summary>
        /// Does four jobs in order. It continues slider drags, tracks the saturation/brightness
        /// marker, updates swatch hover and its preview, and finally restores the preview when the
        /// cursor leaves every interactive area. Each step can overwrite DisplayedColor, so the
        /// last matching step wins.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            this.cursorPoint.X = e.X;
            this.cursorPoint.Y = e.Y;
            if (e.Button == MouseButtons.Left)
            {
                if (this.selectionMode == SelectionMode.cjv)
                {
                    if (this.hueSliderTrack.Contains(this.cursorPoint) && this.hueBarRect.Contains(this.mouseDownPoint))
                    {
                        this.UpdateHueAndSaturation();
                        base.Invalidate(this.saturationBrightnessRect);
                    }
                }
                if (this.opacitySliderTrack.Contains(this.cursorPoint) && this.opacityBarRect.Contains(this.mouseDownPoint))
                {
                    this.UpdateOpacityFromCursor();
                }
            }
            // Outside the square (or in swatch mode) the marker is hidden. Inside it, the preview
            // is rebuilt from all four sliders.
            if (this.selectionMode != SelectionMode.cjv || !this.saturationBrightnessRect.Contains(this.cursorPoint))
            {
                this.pointImage = null;
            }
            else
            {
                this.UpdateHueAndSaturation();
                // Hue counts up from the bottom of the bar, saturation grows to the right,
                // brightness falls downward, and alpha comes from the opacity handle. Example:
                // slider Y 126 gives 360 - 84 * 2.143 ≈ 180 degrees, and a marker at X 124 gives
                // 110 * 0.457 ≈ 50 percent saturation.
                this.DisplayedColor = PickerHost.HsbToColor(360.0 - (double)(this.hueSliderRect.Y - this.hueBarRect.Y) * this.hueStep, (double)(this.saturationBrightnessPoint.X - this.saturationBrightnessRect.X) * this.saturationStep, (int)(100.0 - (double)(this.saturationBrightnessPoint.Y - this.saturationBrightnessRect.Y) * this.brightnessStep), (int)((double)(this.opacitySliderRect.X - this.opacityBarRect.X) * this.opacityStep));
                base.Invalidate(this.saturationBrightnessRect);
            }
            // Hover is recalculated only after the cursor leaves the last hovered cell, which
            // avoids repainting on every move inside one cell.
            if (this.selectionMode == SelectionMode.cjw && !this.lastHoverCell.Contains(e.Location))
            {
                if (this.paletteRect.Contains(e.Location))
                {
                    // Positions exactly on a 12-pixel grid line are ignored so border pixels do
                    // not change the hover. The cell origin is the offset rounded down to a
                    // multiple of 12. For example, X 60 in the palette (offset 23) snaps to 37 +
                    // 12 = 49.
                    if ((e.Location.X - this.paletteRect.X) % 12 != 0 && (e.Location.Y - this.paletteRect.Y) % 12 != 0)
                    {
                        this.hoverCell = new Rectangle(this.paletteRect.X + (this.cursorPoint.X - this.paletteRect.X - (this.cursorPoint.X - this.paletteRect.X) % 12), this.paletteRect.Y + (this.cursorPoint.Y - this.paletteRect.Y - (this.cursorPoint.Y - this.paletteRect.Y) % 12), 12, 12);
                        this.lastHoverCell = this.hoverCell;
                        base.Invalidate(this.paletteRect);
                    }
                }
                else if (this.recentRect.Contains(e.Location) && (double)(e.Location.Y - this.recentRect.Y) / 12.0 <= (double)this.recentColors.Count)
                {
                    if ((e.Location.X - this.recentRect.X) % 12 != 0 && (e.Location.Y - this.recentRect.Y) % 12 != 0)
                    {
                        this.hoverCell = new Rectangle(this.recentRect.X + (this.cursorPoint.X - this.recentRect.X - (this.cursorPoint.X - this.recentRect.X) % 12), this.recentRect.Y + (this.cursorPoint.Y - this.recentRect.Y - (this.cursorPoint.Y - this.recentRect.Y) % 12), 12, 12);
                        this.lastHoverCell = this.hoverCell;
                        base.Invalidate(this.recentRect);
                    }
                }
                else if (this.grayscaleRect.Contains(e.Location))
                {
                    if ((e.Location.X - this.grayscaleRect.X) % 12 != 0 && (e.Location.Y - this.grayscaleRect.Y) % 12 != 0)
                    {
                        this.hoverCell = new Rectangle(this.grayscaleRect.X + (this.cursorPoint.X - this.grayscaleRect.X - (this.cursorPoint.X - this.grayscaleRect.X) % 12), this.grayscaleRect.Y + (this.cursorPoint.Y - this.grayscaleRect.Y - (this.cursorPoint.Y - this.grayscaleRect.Y) % 12), 12, 12);
                        this.lastHoverCell = this.hoverCell;
                        base.Invalidate(this.grayscaleRect);
                    }
                }
                else if (this.hoverCell != Rectangle.Empty)
                {
                    this.hoverCell = Rectangle.Empty;
                    this.lastHoverCell = this.hoverCell;
                    base.Invalidate(this.paletteRect);
                    base.Invalidate(this.recentRect);
                    this.DisplayedColor = this.SelectedColor;
                }
                // Previews the hovered swatch, combining its RGB with the alpha the opacity handle
                // currently represents.
                if (this.hoverCell != Rectangle.Empty)
                {
                    if (this.paletteRect.Contains(e.Location) && this.paletteRect.Contains(this.hoverCell))
                    {
                        Color paletteColor = this.paletteBitmap.GetPixel(this.hoverCell.X - this.paletteRect.X + 1, this.hoverCell.Y - this.paletteRect.Y + 1);
                        this.DisplayedColor = Color.FromArgb(this.OpacityFromPosition(this.opacitySliderRect.X, this.opacityBarRect.X, this.opacityStep), paletteColor.R, paletteColor.G, paletteColor.B);
                    }
                    else if (this.grayscaleRect.Contains(e.Location) && this.grayscaleRect.Contains(this.hoverCell))
                    {
                        Color grayColor = this.grayscaleBitmap.GetPixel(this.hoverCell.X - this.grayscaleRect.X + 1, this.hoverCell.Y - this.grayscaleRect.Y + 1);
                        this.DisplayedColor = Color.FromArgb(this.OpacityFromPosition(this.opacitySliderRect.X, this.opacityBarRect.X, this.opacityStep), grayColor.R, grayColor.G, grayColor.B);
                    }
                    else if (this.recentRect.Contains(e.Location) && this.recentRect.Contains(this.hoverCell))
                    {
                        Color recentColor = this.recentBitmap.GetPixel(this.hoverCell.X - this.recentRect.X + 1, this.hoverCell.Y - this.recentRect.Y + 1);
                        this.DisplayedColor = Color.FromArgb(this.OpacityFromPosition(this.opacitySliderRect.X, this.opacityBarRect.X, this.opacityStep), recentColor.R, recentColor.G, recentColor.B);
                    }
                }
            }
            // Reached only when the cursor is over none of: the current mode's areas, the opacity
            // bar or handle, or the toolbar gap. The preview then reverts to SelectedColor with
            // alpha recomputed from the handle, so hovering elsewhere cannot leave a stale
            // preview.
            if ((this.selectionMode != SelectionMode.cjv || (!this.saturationBrightnessRect.Contains(this.cursorPoint) && !this.hueBarRect.Contains(this.cursorPoint) && !this.hueSliderRect.Contains(this.cursorPoint))) && (this.selectionMode != SelectionMode.cjw || (!this.grayscaleRect.Contains(this.cursorPoint) && !this.paletteRect.Contains(this.cursorPoint) && !this.recentRect.Contains(this.cursorPoint))) && !this.opacityBarRect.Contains(this.cursorPoint) && !this.opacitySliderRect.Contains(this.cursorPoint) && !this.toolbarGapRect.Contains(this.cursorPoint))
            {
                // Alpha here is offset / (width / 255). With the handle 120 pixels into the
                // 242-pixel bar that is 120 / 0.949 ≈ 126.
                this.DisplayedColor = Color.FromArgb((int)((double)(Instance.opacitySliderRect.X - Instance.opacityBarRect.X) / ((double)Instance.opacityBarRect.Width / 255.0)), this.SelectedColor);
            }
        }

        /// <summary>
        /// Releases the cursor clip first, whatever else happens. A colour is committed only when
        /// press and release both fall in the same grid on a hovered cell, or both in the
        /// saturation/brightness square. Any other release returns early; a release over the
        /// opacity bar just refreshes the preview with the committed RGB and the dragged alpha.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            Cursor.Clip = Rectangle.Empty;
            if (this.selectionMode == SelectionMode.cjw && this.paletteRect.Contains(this.mouseDownPoint) && this.paletteRect.Contains(e.Location) && this.hoverCell != Rectangle.Empty)
            {
                this.SelectedColor = this.paletteBitmap.GetPixel(this.hoverCell.X - this.paletteRect.X + 1, this.hoverCell.Y - this.paletteRect.Y + 1);
            }
            else if (this.selectionMode == SelectionMode.cjw && this.grayscaleRect.Contains(this.mouseDownPoint) && this.grayscaleRect.Contains(e.Location) && this.hoverCell != Rectangle.Empty)
            {
                this.SelectedColor = this.grayscaleBitmap.GetPixel(this.hoverCell.X - this.grayscaleRect.X + 1, this.hoverCell.Y - this.grayscaleRect.Y + 1);
            }
            else if (this.selectionMode == SelectionMode.cjw && this.recentRect.Contains(this.mouseDownPoint) && this.recentRect.Contains(e.Location) && this.hoverCell != Rectangle.Empty)
            {
                this.SelectedColor = this.recentBitmap.GetPixel(this.hoverCell.X - this.recentRect.X + 1, this.hoverCell.Y - this.recentRect.Y + 1);
            }
            else if (this.selectionMode == SelectionMode.cjv && this.saturationBrightnessRect.Contains(e.Location) && this.saturationBrightnessRect.Contains(this.mouseDownPoint))
            {
                this.SelectedColor = this.DisplayedColor;
            }
            else
            {
                if (this.opacityBarRect.Contains(e.Location))
                {
                    this.DisplayedColor = Color.FromArgb(this.DisplayedColor.A, this.SelectedColor.R, this.SelectedColor.G, this.SelectedColor.B);
                    return;
                }
                return;
            }
            // The committed colour takes its alpha from the preview, but a preview alpha of 0 is
            // promoted to 255 so a picked swatch is never invisible. The sliders are then
            // re-synced and the popup closes as a confirmed change.
            int alpha = (this.DisplayedColor.A != 0) ? ((int)this.DisplayedColor.A) : 255;
            this.SelectedColor = Color.FromArgb(alpha, this.SelectedColor.R, this.SelectedColor.G, this.SelectedColor.B);
            this.DisplayedColor = this.SelectedColor;
            this.SyncSelectors();
            this.HideForm(true);
        }

        /// <summary>
        /// Clears the hover highlight and repaints so no outline remains after the cursor exits the
        /// form.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            this.hoverCell = Rectangle.Empty;
            this.Refresh();
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Enter in any RGB input first applies the typed values, then commits them and closes like
        /// a confirmed pick.
        /// </summary>
        private void OnInputKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                this.OnInputLostFocus(sender, EventArgs.Empty);
                this.SelectedColor = this.DisplayedColor;
                this.SyncSelectors();
                this.HideForm(true);
            }
        }

        /// <summary>
        /// Rebuilds the preview from the three inputs, treating empty text as 0 and keeping the
        /// current alpha, or 255 if it is 0. Because DisplayedColor writes back to the inputs, they
        /// end up showing the parsed values.
        /// </summary>
        private void OnInputLostFocus(object sender, EventArgs e)
        {
            int alpha = (this.DisplayedColor.A != 0) ? ((int)this.DisplayedColor.A) : 255;
            this.DisplayedColor = Color.FromArgb(alpha, (this.redInput.TextBoxText.Length > 0) ? Convert.ToInt32(this.redInput.TextBoxText) : 0, (this.greenInput.TextBoxText.Length > 0) ? Convert.ToInt32(this.greenInput.TextBoxText) : 0, (this.blueInput.TextBoxText.Length > 0) ? Convert.ToInt32(this.blueInput.TextBoxText) : 0);
            this.Invalidate(this.previewRect);
        }

        /// <summary>
        /// The checked mode button selects the cjv mode; unchecked selects cjw. HideForm unchecks
        /// it, so the dialog reopens in cjw.
        /// </summary>
        public void OnModeSwitchChanged(object sender, EventArgs e)
        {
            this.selectionMode = (this.modeSwitchButton.Checked ? SelectionMode.cjv : SelectionMode.cjw);
            this.Refresh();
        }

        /// <summary>
        /// Clearing the colour sets both colours to Empty, alpha 0. SyncSelectors then puts the
        /// opacity handle at the bar's start. HideForm computes alpha 0, sees all four channels at
        /// zero and reports Color.Empty to the callback.
        /// </summary>
        private void OnEmptyColorClick(object sender, EventArgs e)
        {
            this.SelectedColor = Color.Empty;
            this.DisplayedColor = Color.Empty;
            this.SyncSelectors();
            this.HideForm(true);
        }

        /// <summary>
        /// Toggles the pipette. When enabled, it starts sampling, tells the screen picker to ignore
        /// the pipette button's screen area, and places and shows that picker window through native
        /// calls.
        /// </summary>
        public void OnPipetteClick(object sender, EventArgs e)
        {
            this.PipetteActive = !this.PipetteActive;
            if (this.PipetteActive)
            {
                this.pipetteTimer.Start();
                ScreenPickerForm.Instance.IgnoredBounds = base.RectangleToScreen(this.pipetteButton.Bounds);
                NativeMethods.SetWindowPos(ScreenPickerForm.Instance.Handle, new IntPtr(-1), ScreenPickerForm.Instance.Location.X, ScreenPickerForm.Instance.Location.Y, ScreenPickerForm.Instance.Width, ScreenPickerForm.Instance.Height, 16u);
                NativeMethods.ShowWindow(ScreenPickerForm.Instance.Handle, 4);
            }
        }

        /// <summary>
        /// Runs every 33 ms while the pipette is on. It reads the screen pixel under the cursor
        /// from a desktop device context and releases that context right away. The packed value
        /// holds red in the low byte, then green, then blue.
        /// </summary>
        private void OnPipetteTick(object sender, EventArgs e)
        {
            IntPtr screenDc = NativeMethods.GetDC(IntPtr.Zero);
            uint pixel = NativeMethods.GetPixel(screenDc, Cursor.Position.X, Cursor.Position.Y);
            NativeMethods.ReleaseDC(IntPtr.Zero, screenDc);
            byte red = (byte)(pixel & 255u);
            byte green = (byte)((pixel & 65280u) >> 8);
            byte blue = (byte)((pixel & 16711680u) >> 16);
            // Samples taken while the cursor is over this popup are ignored, so moving back to the
            // dialog keeps the last outside colour.
            if (!base.Bounds.Contains(Cursor.Position))
            {
                this.DisplayedColor = Color.FromArgb(red, green, blue);
                this.Invalidate(this.previewRect);
            }
        }

        /// <summary>
        /// Expects a ColorEntry carrying the starting colour and the callback owner. The colour is
        /// applied to the preview, the committed value and the sliders before the base form is
        /// shown. Any exception in this sequence, such as a parameter of another type, is swallowed
        /// and the form stays hidden.
        /// </summary>
        public override void ShowForm(Point Location, object parameter = null)
        {
            if (parameter is ColorEntry && parameter == null)
            {
                return;
            }
            try
            {
                this.DisplayedColor = ((ColorEntry)parameter).SampledColor;
                this.SelectedColor = this.DisplayedColor;
                this.SyncSelectors();
                this.ColorSelected = ((ColorEntry)parameter).Owner;
                base.ShowForm(Location, parameter);
                this.modeSwitchButton.Focus();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Closes the popup and decides whether to notify. A true bool parameter marks a confirmed
        /// change. An active pipette commits the sampled colour. Alpha recomputed from the opacity
        /// handle that differs from the committed alpha also counts as a change. It works on the
        /// shared Instance rather than this, and always resets the mode and pipette state.
        /// </summary>
        public override void HideForm(object parameter = null)
        {
            base.HideForm(parameter);
            bool changed = false;
            bool requested;
            if (parameter is bool)
            {
                requested = (bool)parameter;
                changed = requested;
            }
            if (Instance.selectionMode != SelectionMode.cjw)
            {
                Instance.modeSwitchButton.Checked = false;
            }
            if (Instance.PipetteActive)
            {
                Instance.pipetteButton.Checked = false;
                Instance.SelectedColor = Instance.DisplayedColor;
                Instance.SyncSelectors();
                changed = true;
            }
            Instance.PipetteActive = false;
            ScreenPickerForm.Instance.Hide();
            // Handle position back to alpha. At X 255 on the bar starting at 14, that is 241 *
            // 1.058 = 255.
            int alpha = (int)Math.Round((double)(Instance.opacitySliderRect.X - Instance.opacityBarRect.X) * Instance.opacityStep);
            if (alpha != (int)Instance.SelectedColor.A)
            {
                changed = true;
            }
            if (Instance.ColorSelected != null & changed)
            {
                // Transparent black is reported as Color.Empty, so callers cannot tell it apart
                // from an explicit clear.
                alpha = ColorChannelExtensions.ClampToByte(alpha);
                Color value = Color.FromArgb(alpha, Instance.SelectedColor.R, Instance.SelectedColor.G, Instance.SelectedColor.B);
                if (value.A == 0 && value.R == 0 && value.G == 0 && value.B == 0)
                {
                    value = Color.Empty;
                }
                Instance.ColorSelected.Invoke(value);
                // Drops only the oldest entry, and only once the list exceeds capacity. The
                // preview colour is then appended if not already present, and the column is
                // redrawn.
                if (Instance.recentColors.Count > Instance.recentCapacity)
                {
                    Instance.recentColors.RemoveAt(0);
                }
                if (!Instance.recentColors.Contains(Instance.DisplayedColor))
                {
                    Instance.recentColors.Add(Instance.DisplayedColor);
                    Instance.RenderRecentColors();
                }
            }
        }

        /// <summary>
        /// HSB-to-RGB conversion with hue in degrees, and saturation and brightness in percent.
        /// Negative hue becomes 0 and 360 wraps to 0. The hue's 60-degree sector picks which of
        /// brightness, p, q and t feed each channel. Example: H 120, S 100, B 100 gives sector 2
        /// with p = t = 0, which is (0, 255, 0). Channels are truncated, not rounded.
        /// </summary>
        private static Color HsbToColor(double H, double S, double B, int A = 255)
        {
            double r = 0.0;
            double g = 0.0;
            double b = 0.0;
            double hue = (H < 0.0) ? 0.0 : H;
            double saturation = S;
            double brightness = B;
            Color result;
            // With zero saturation the result is gray at brightness * 255 / 100, truncated; B 50
            // gives 127. Zero brightness stays black.
            if (saturation == 0.0)
            {
                if (brightness != 0.0)
                {
                    double level = (int)(brightness * 255.0 / 100.0);
                    r = (g = (b = level));
                }
                result = Color.FromArgb(A, (int)r, (int)g, (int)b);
            }
            else
            {
                if (hue == 360.0)
                {
                    hue = 0.0;
                }
                hue /= 60.0;
                saturation /= 100.0;
                brightness /= 100.0;
                double sector = (int)hue;
                double fraction = hue - sector;
                double p = brightness * (1.0 - saturation);
                double q = brightness * (1.0 - saturation * fraction);
                double t = brightness * (1.0 - saturation * (1.0 - fraction));
                switch ((int)sector)
                {
                    case 0:
                        r = brightness;
                        g = t;
                        b = p;
                        break;
                    case 1:
                        r = q;
                        g = brightness;
                        b = p;
                        break;
                    case 2:
                        r = p;
                        g = brightness;
                        b = t;
                        break;
                    case 3:
                        r = p;
                        g = q;
                        b = brightness;
                        break;
                    case 4:
                        r = t;
                        g = p;
                        b = brightness;
                        break;
                    case 5:
                        r = brightness;
                        g = p;
                        b = q;
                        break;
                }
                r = (int)(r * 255.0);
                g = (int)(g * 255.0);
                b = (int)(b * 255.0);
                result = Color.FromArgb(A, (int)r, (int)g, (int)b);
            }
            return result;
        }

        /// <summary>
        /// Hue comes from Color.GetHue. Saturation is (max - min) / max as a percentage, and
        /// brightness is max / 255 as a percentage. Example: (255, 128, 0) gives hue 30, saturation
        /// 100 and brightness 100.
        /// </summary>
        private HsbColor ColorToHsb(Color color)
        {
            double saturation = 0.0;
            double brightness = 0.0;
            double max = Math.Max(Math.Max((double)color.R, (double)color.G), (double)color.B);
            double min = Math.Min(Math.Min((double)color.R, (double)color.G), (double)color.B);
            saturation = (max - min) / max * 100.0;
            brightness = max * 100.0 / 255.0;
            return new HsbColor(color.GetHue(), saturation, brightness);
        }

        /// <summary>
        /// Moves the opacity handle to the cursor X. The preview's alpha follows through the
        /// clamped mapping, and the empty-colour button is disabled while alpha is 0.
        /// </summary>
        private void UpdateOpacityFromCursor()
        {
            this.DisplayedColor = Color.FromArgb(this.OpacityFromPosition(this.cursorPoint.X, this.opacityBarRect.X, this.opacityStep), this.DisplayedColor.R, this.DisplayedColor.G, this.DisplayedColor.B);
            this.previewBrush.Color = this.DisplayedColor;
            this.opacitySliderRect.X = this.cursorPoint.X;
            this.Invalidate(this.opacitySliderTrack);
            this.emptyColorButton.Enabled = (this.DisplayedColor.A != 0);
        }

        /// <summary>
        /// Converts a pixel offset into alpha and clamps it to 0..255. Example: mouse X 300 on a
        /// bar starting at 14 gives 286 * 1.058 ≈ 302, which is clamped to 255.
        /// </summary>
        private int OpacityFromPosition(int mouseX, int rectX, double iterOpacity)
        {
            int opacity = (int)((double)(mouseX - rectX) * iterOpacity);
            if (opacity > 255)
            {
                return 255;
            }
            if (opacity < 0)
            {
                return 0;
            }
            return opacity;
        }

        /// <summary>
        /// Inverse of the slider mappings: it positions every selector from DisplayedColor. Alpha
        /// 255 puts the opacity handle at 14 + 255 / 1.058 ≈ 255. Hue 0 puts the hue handle at 42 +
        /// 360 / 2.143 = 210, the bottom. Saturation 100 and brightness 100 put the marker at (233,
        /// 42). The marker image is cleared until the cursor next enters the square.
        /// </summary>
        private void SyncSelectors()
        {
            this.opacitySliderRect.X = (int)Math.Round((double)this.opacityBarRect.X + (double)this.DisplayedColor.A / this.opacityStep);
            HsbColor hsb = this.ColorToHsb(this.DisplayedColor);
            this.hueSliderRect.Y = (int)((double)this.hueBarRect.Y + (360.0 - hsb.Hue) / this.hueStep);
            this.saturationBrightnessPoint.X = (int)((double)this.saturationBrightnessRect.X + hsb.Saturation / this.saturationStep);
            this.saturationBrightnessPoint.Y = (int)((double)this.saturationBrightnessRect.Y + (100.0 - hsb.Brightness) / this.brightnessStep);
            this.pointImage = null;
            this.previewBrush.Color = this.DisplayedColor;
            this.hueBrush.Color = PickerHost.HsbToColor(360.0 - (double)(this.hueSliderRect.Y - this.recentRect.Y) * this.hueStep, 100.0, 100.0, 255);
            this.emptyColorButton.Enabled = (this.DisplayedColor.A != 0);
            this.Refresh();
        }

        /// <summary>
        /// Moves whichever selector lies under the cursor: the hue handle when inside its track,
        /// the marker when inside the square. It then recomputes the pure-hue fill from the handle.
        /// </summary>
        private void UpdateHueAndSaturation()
        {
            if (this.hueSliderTrack.Contains(this.cursorPoint))
            {
                this.hueSliderRect.Y = this.cursorPoint.Y;
                this.Invalidate(this.hueSliderTrack);
            }
            if (this.saturationBrightnessRect.Contains(this.cursorPoint))
            {
                this.saturationBrightnessPoint.Y = this.cursorPoint.Y;
                this.saturationBrightnessPoint.X = this.cursorPoint.X;
                // A white marker is used in the lower half of the square (Y beyond 42 + 84) and a
                // black one in the upper half.
                if (this.cursorPoint.Y > this.saturationBrightnessRect.Y + this.saturationBrightnessRect.Height / 2)
                {
                    this.pointImage = this.pointWhiteImage;
                }
                else
                {
                    this.pointImage = this.pointBlackImage;
                }
                this.Invalidate(this.saturationBrightnessRect);
            }
            this.hueBrush.Color = PickerHost.HsbToColor(360.0 - (double)(this.hueSliderRect.Y - this.hueBarRect.Y) * this.hueStep, 100.0, 100.0, 255);
            this.Refresh();
        }

        /// <summary>
        /// Rebuilds the recent-colour bitmap. Colours are filled newest first from the top with no
        /// inset, then borders are drawn for all 12 slots so empty slots still show as cells.
        /// </summary>
        private void RenderRecentColors()
        {
            this.recentBitmap = new Bitmap(this.recentRect.Width, this.recentRect.Height);
            Graphics graphics = Graphics.FromImage(this.recentBitmap);
            int x = 0;
            int y = 0;
            for (int i = this.recentColors.Count - 1; i >= 0; i--)
            {
                this.cellBrush.Color = this.recentColors[i];
                graphics.FillRectangle(this.cellBrush, new Rectangle(x, y, 12, 12));
                y += 12;
            }
            y = 0;
            for (int j = 0; j < this.recentCapacity; j++)
            {
                graphics.DrawRectangle(this.borderPen, new Rectangle(x, y, 12, 12));
                y += 12;
            }
        }

        /// <summary>
        /// Message 6 with a zero WParam hides the popup, except while the pipette is active so
        /// clicks on other windows can be sampled. The message is passed to the base handler in
        /// both cases.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == 6 && m.WParam == IntPtr.Zero)
            {
                if (this.PipetteActive)
                {
                    return;
                }
                this.HideForm(null);
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Serialises recent colours oldest first as ARGB integers, each followed by a semicolon.
        /// An empty list yields an empty string.
        /// </summary>
        public string RecentColorsText
        {
            get
            {
                string text = string.Empty;
                foreach (Color color in this.recentColors)
                {
                    text += color.ToArgb();
                    text += ";";
                }
                return text;
            }
        }

        /// <summary>
        /// Parses the RecentColorsText format and appends the colours to the existing list, taking
        /// at most the capacity (12) from this call. Empty segments are skipped. For example,
        /// "-16777216;-1;" adds opaque black and white.
        /// </summary>
        public void LoadRecentColors(string value)
        {
            string[] parts = value.Split(new char[]
            {
                ';'
            }, StringSplitOptions.RemoveEmptyEntries);
            int count = (parts.Length < Instance.recentCapacity) ? parts.Length : Instance.recentCapacity;
            for (int i = 0; i < count; i++)
            {
                this.recentColors.Add(Color.FromArgb(Convert.ToInt32(parts[i])));
            }
            this.RenderRecentColors();
        }

        /// <summary>
        /// Escape first cancels an active pipette and leaves the popup open. Otherwise it closes
        /// the popup without a confirmed change. Either way the key is consumed.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                if (this.PipetteActive)
                {
                    ScreenPickerForm.Instance.Hide();
                    this.PipetteActive = false;
                }
                else
                {
                    this.HideForm(null);
                }
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Union of all monitor bounds. Because the accumulators start at zero, the result always
        /// includes the origin. Example: screens (0,0,1920,1080) and (-1280,0,1280,1024) give
        /// (-1280,0,3200,1080).
        /// </summary>
        public static Rectangle GetVirtualScreenBounds()
        {
            int left = 0;
            int top = 0;
            int right = 0;
            int bottom = 0;
            foreach (Screen screen in Screen.AllScreens)
            {
                if (left > screen.Bounds.X)
                {
                    left = screen.Bounds.X;
                }
                if (top > screen.Bounds.Y)
                {
                    top = screen.Bounds.Y;
                }
                if (right < screen.Bounds.X + screen.Bounds.Width)
                {
                    right = screen.Bounds.X + screen.Bounds.Width;
                }
                if (bottom < screen.Bounds.Y + screen.Bounds.Height)
                {
                    bottom = screen.Bounds.Y + screen.Bounds.Height;
                }
            }
            return new Rectangle(left, top, right - left, bottom - top);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and configures the toolbar buttons, the numeric RGB inputs and their labels.
        /// Their locations here are provisional, since BuildLayout repositions them. The Enter and
        /// lost-focus handlers are wired to each input's inner numeric control rather than the
        /// wrapper.
        /// </summary>
        private void InitializeComponent()
        {
            this.modeSwitchButton = new AdvancedButton();
            this.emptyColorButton = new AdvancedButton();
            this.pipetteButton = new AdvancedButton();
            this.redInput = new NumericControl();
            this.greenInput = new NumericControl();
            this.blueInput = new NumericControl();
            this.redLabel = new AdvancedLabel();
            this.greenLabel = new AdvancedLabel();
            this.blueLabel = new AdvancedLabel();
            ((System.ComponentModel.ISupportInitialize)(this.modeSwitchButton)).BeginInit();
            this.SuspendLayout();
            this.modeSwitchButton.Checked = false;
            this.modeSwitchButton.DialogResult = DialogResult.None;
            this.modeSwitchButton.Style = AdvancedButtonStyle.ToolBar;
            this.modeSwitchButton.Image = null;
            this.modeSwitchButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.modeSwitchButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.modeSwitchButton.Location = new Point(224, 37);
            this.modeSwitchButton.MinimumDropDownSize = new Size(0, 0);
            this.modeSwitchButton.ImageAlign = ContentAlignment.MiddleCenter;
            this.modeSwitchButton.Name = "butMore";
            this.modeSwitchButton.Size = new Size(20, 20);
            this.modeSwitchButton.TabIndex = 4;
            this.modeSwitchButton.Tooltip = null;
            this.modeSwitchButton.CheckedChanged += this.OnModeSwitchChanged;
            this.emptyColorButton.Checked = false;
            this.emptyColorButton.DialogResult = DialogResult.None;
            this.emptyColorButton.Style = AdvancedButtonStyle.ToolBar;
            this.emptyColorButton.Image = null;
            this.emptyColorButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.emptyColorButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.emptyColorButton.Location = new Point(224, 37);
            this.emptyColorButton.MinimumDropDownSize = new Size(0, 0);
            this.emptyColorButton.ImageAlign = ContentAlignment.MiddleCenter;
            this.emptyColorButton.Name = "butColorEmpty";
            this.emptyColorButton.Size = new Size(20, 20);
            this.emptyColorButton.TabIndex = 4;
            this.emptyColorButton.Text = "";
            this.emptyColorButton.Tooltip = null;
            this.emptyColorButton.Click += this.OnEmptyColorClick;
            this.pipetteButton.Checked = false;
            this.pipetteButton.DialogResult = DialogResult.None;
            this.pipetteButton.Style = AdvancedButtonStyle.ToolBar;
            this.pipetteButton.Image = null;
            this.pipetteButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.pipetteButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.pipetteButton.Location = new Point(224, 37);
            this.pipetteButton.MinimumDropDownSize = new Size(0, 0);
            this.pipetteButton.ImageAlign = ContentAlignment.MiddleCenter;
            this.pipetteButton.Name = "butPipette";
            this.pipetteButton.Size = new Size(20, 20);
            this.pipetteButton.TabIndex = 4;
            this.pipetteButton.Text = "";
            this.pipetteButton.Tooltip = null;
            this.pipetteButton.Click += this.OnPipetteClick;
            this.redInput.BackColor = Color.Transparent;
            this.redInput.Location = new Point(54, 34);
            this.redInput.Name = "textR";
            this.redInput.ReadOnly = false;
            this.redInput.Size = new Size(28, 21);
            this.redInput.Minimum = decimal.Zero;
            this.redInput.Maximum = new decimal(255);
            this.redInput.TabIndex = 8;
            this.redInput.InnerNumeric.KeyDown += this.OnInputKeyDown;
            this.redInput.InnerNumeric.LostFocus += this.OnInputLostFocus;
            this.redInput.Padding = new Padding(2, 0, 2, 0);
            this.greenInput.BackColor = Color.Transparent;
            this.greenInput.Location = new Point(88, 32);
            this.greenInput.Name = "textG";
            this.greenInput.ReadOnly = false;
            this.greenInput.Size = new Size(28, 21);
            this.greenInput.Minimum = decimal.Zero;
            this.greenInput.Maximum = new decimal(255);
            this.greenInput.TabIndex = 9;
            this.greenInput.InnerNumeric.KeyDown += this.OnInputKeyDown;
            this.greenInput.InnerNumeric.LostFocus += this.OnInputLostFocus;
            this.greenInput.Padding = new Padding(2, 0, 2, 0);
            this.blueInput.BackColor = Color.Transparent;
            this.blueInput.Location = new Point(138, 34);
            this.blueInput.Name = "textB";
            this.blueInput.ReadOnly = false;
            this.blueInput.Size = new Size(28, 21);
            this.blueInput.Minimum = decimal.Zero;
            this.blueInput.Maximum = new decimal(255);
            this.blueInput.TabIndex = 10;
            this.blueInput.InnerNumeric.KeyDown += this.OnInputKeyDown;
            this.blueInput.InnerNumeric.LostFocus += this.OnInputLostFocus;
            this.blueInput.Padding = new Padding(2, 0, 2, 0);
            this.redLabel.Location = new Point(100, 70);
            this.redLabel.Name = "labelR";
            this.redLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.redLabel.Size = new Size(18, 14);
            this.redLabel.TabIndex = 5;
            this.redLabel.Text = "R:";
            this.greenLabel.Location = new Point(100, 70);
            this.greenLabel.Name = "labelG";
            this.greenLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.greenLabel.Size = new Size(18, 14);
            this.greenLabel.TabIndex = 5;
            this.greenLabel.Text = "G:";
            this.blueLabel.Location = new Point(100, 70);
            this.blueLabel.Name = "labelB";
            this.blueLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.blueLabel.Size = new Size(18, 14);
            this.blueLabel.TabIndex = 5;
            this.blueLabel.Text = "B:";
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            base.ClientSize = new Size(265, 242);
            base.Controls.Add(this.blueLabel);
            base.Controls.Add(this.greenLabel);
            base.Controls.Add(this.redLabel);
            base.Controls.Add(this.blueInput);
            base.Controls.Add(this.greenInput);
            base.Controls.Add(this.redInput);
            base.Controls.Add(this.pipetteButton);
            base.Controls.Add(this.emptyColorButton);
            base.Controls.Add(this.modeSwitchButton);
            this.DoubleBuffered = true;
            this.ShowInTaskbar = false;
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "AdvancedColorDialog";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Color dialog";
            ((System.ComponentModel.ISupportInitialize)(this.modeSwitchButton)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
