/*
 * Lets the user pick a three-colour gradient (minimum, middle and maximum) with three colour
 * buttons and shows the result in a 200 by 25 preview strip. Each button's ColorChanged rebuilds
 * the CellColorSet from all three buttons, redraws the preview and raises ValueChanged. Setting
 * Gradient pushes its colours into the buttons and redraws the preview. Only colorExampleChange
 * builds the preview brush; the preview panel's Paint handler draws it, and the brush is disposed
 * when it is replaced and in Dispose.
 */
using com.TalnoNor.Trading.controls.AdvancedStyle;
using ControlIdentity;
using Controls2;
using Core2;
using OrderEntry2;
using Resources;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using FlatPanel = TradingIdeas2.FlatPanel;
// The selector's one member of its kind is ThemeChanged: the theme mark.
using ITranslatable = Resources.IThemeable;
// The preview strip's outline (a rectangle with square corners).
using DrawHelperController = Assets.GraphicsUtils;

namespace ChartControls
{
    /// <summary>
    /// Двойной выбор цвета для градиента.
    /// </summary>
    [ScreenName("ColorGradientSelector")]
    public class ColorGradientSelector : UserControl, ITranslatable, CellBase
    {
        /// <summary>
        /// Fixed 200 by 25 area, set in the constructor, used both for the brush geometry and for
        /// the painted preview. It does not follow the control's size.
        /// </summary>
        private Rectangle _colorRectangle;
        private LinearGradientBrush _colorBrush;
        private string _guid;
        /// <summary>
        /// The last gradient, either set through Gradient or built from the buttons.
        /// </summary>
        private CellColorSet _colorGradient;
        private System.ComponentModel.IContainer components = null;
        private FlatPanel colorSelectorsPanel;
        private FlatPanel colorPickerPanel;
        private FlatPanel colorExamplePanel;
        private AdvancedLabel colorPickerLabel;
        private AdvancedLabel colorExampleLabel;
        private FlatPanel colorExampleControl;
        private ColorButton colorMinimumSelector;
        private ColorButton colorMiddleSelector;
        private ColorButton colorMaximumSelector;

        public string Guid => _guid;

        /// <summary>
        /// Цвет градиента.
        /// </summary>
        public CellColorSet Gradient
        {
            get
            {
                return _colorGradient;
            }
            // The value must not be null, because its three colours are read at once. This setter
            // redraws the preview but does not itself raise ValueChanged.
            set
            {
                _colorGradient = value;
                colorMinimumSelector.SelectedColor = _colorGradient.MinColor;
                colorMiddleSelector.SelectedColor = _colorGradient.MidColor;
                colorMaximumSelector.SelectedColor = _colorGradient.MaxColor;
                colorExampleChange();
            }
        }

        public ColorGradientSelector()
        {
            InitializeComponent();

            //Локализация.
            colorPickerLabel.Text = Charting.Localization2.Translate("ColorGradientSelector.ColorPicker.LabelText");
            colorExampleLabel.Text = Charting.Localization2.Translate("ColorGradientSelector.ColorExample.LabelText");
            colorMinimumSelector.ButtonText = Charting.Localization2.Translate("ColorGradientSelector.Minimum");
            colorMiddleSelector.ButtonText = Charting.Localization2.Translate("ColorGradientSelector.Middle");
            colorMaximumSelector.ButtonText = Charting.Localization2.Translate("ColorGradientSelector.Maximum");
            _colorRectangle = new Rectangle(0, 0, 200, 25);
        }

        void colorExampleControl_Paint(object sender, PaintEventArgs e)
        {
            // Until a brush exists nothing is drawn, so the panel shows only its own back colour.
            if (_colorBrush == null) { return; }
            Graphics graphics = e.Graphics;
            graphics.FillRectangle(_colorBrush, _colorRectangle);
            DrawHelperController.DrawRoundedRectangle(graphics, System.Drawing.Pens.White, _colorRectangle, 0, 0, 0, 0);
        }

        public event EventHandler ValueChanged;
        public void ThemeChanged()
        {
            // Each colour button refreshes its own theme before the whole selector is repainted.
            colorMinimumSelector.ThemeChanged();
            colorMiddleSelector.ThemeChanged();
            colorMaximumSelector.ThemeChanged();
            this.Refresh();
        }

        /// <summary>
        /// Получить и задать цвет
        /// </summary>
        void colorValueChanged(object sender, EventArgs e)
        {
            // Rebuilds the set from all three buttons, whichever one changed.
            _colorGradient = new CellColorSet(colorMinimumSelector.SelectedColor,
                colorMiddleSelector.SelectedColor, colorMaximumSelector.SelectedColor);
            colorExampleChange();
            if (ValueChanged != null)
            {
                ValueChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Изменение образца цвета
        /// </summary>
        void colorExampleChange()
        {
            // The brush is rebuilt when at least one button colour is not Color.Empty. If all
            // three are empty, the previous brush, if any, stays and is still painted.
            if (colorMinimumSelector.SelectedColor != Color.Empty ||
                colorMiddleSelector.SelectedColor != Color.Empty ||
                colorMaximumSelector.SelectedColor != Color.Empty)
            {
                // A new brush replaces the old one on each change; the old brush is disposed
                // first.
                _colorBrush?.Dispose();
                _colorBrush = new LinearGradientBrush(_colorRectangle, colorMinimumSelector.SelectedColor, colorMaximumSelector.SelectedColor, LinearGradientMode.Horizontal);
                // Create and set up the ColorBlend object.
                System.Drawing.Drawing2D.ColorBlend cblend = new System.Drawing.Drawing2D.ColorBlend(3);
                cblend.Colors = new Color[3] { colorMinimumSelector.SelectedColor, colorMiddleSelector.SelectedColor, colorMaximumSelector.SelectedColor };
                // The positions put the minimum colour at the left edge, the middle colour at the
                // centre and the maximum colour at the right, which on the 200-pixel strip is x 0,
                // 100 and 200. Setting InterpolationColors replaces the two-colour blend given to
                // the constructor.
                cblend.Positions = new float[3] { 0.0f, 0.5f, 1.0f };
                _colorBrush.InterpolationColors = cblend;
                this.Refresh();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
                // The brush belongs to this control, so it is disposed here along with the
                // components.
                _colorBrush?.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each button's ColorChanged handler is attached after its starting Transparent colour is
        /// set, so that first assignment does not go through colorValueChanged.
        /// </summary>
        private void InitializeComponent()
        {
            colorSelectorsPanel = new FlatPanel();
            colorPickerPanel = new FlatPanel();
            colorExamplePanel = new FlatPanel();
            colorExampleControl = new FlatPanel();
            colorPickerLabel = new AdvancedLabel();
            colorExampleLabel = new AdvancedLabel();
            colorMinimumSelector = new ColorButton();
            colorMiddleSelector = new ColorButton();
            colorMaximumSelector = new ColorButton();
            SuspendLayout();

            colorMinimumSelector.IsFirstInGroup = true;
            colorMinimumSelector.AutoSize = true;
            colorMinimumSelector.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            colorMinimumSelector.BackColor = Color.Transparent;
            colorMinimumSelector.ShowLabel = true;
            colorMinimumSelector.SelectedColor = Color.Transparent;
            colorMinimumSelector.Location = new Point(0, 0);
            colorMinimumSelector.MinimumSize = new Size(0, 25);
            colorMinimumSelector.Name = "colorMinimumSelector";
            colorMinimumSelector.Size = new Size(52, 25);
            colorMinimumSelector.TabIndex = 0;
            colorMinimumSelector.ColorChanged += new EventHandler(colorValueChanged);

            colorMiddleSelector.IsFirstInGroup = false;
            colorMiddleSelector.AutoSize = true;
            colorMiddleSelector.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            colorMiddleSelector.BackColor = Color.Transparent;
            colorMiddleSelector.ShowLabel = true;
            colorMiddleSelector.SelectedColor = Color.Transparent;
            colorMiddleSelector.Location = new Point(74, 0);
            colorMiddleSelector.MinimumSize = new Size(0, 25);
            colorMiddleSelector.Name = "colorMiddleSelector";
            colorMiddleSelector.Size = new Size(52, 25);
            colorMiddleSelector.TabIndex = 1;
            colorMiddleSelector.ColorChanged += new EventHandler(colorValueChanged);

            colorMaximumSelector.IsFirstInGroup = false;
            colorMaximumSelector.AutoSize = true;
            colorMaximumSelector.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            colorMaximumSelector.BackColor = Color.Transparent;
            colorMaximumSelector.ShowLabel = true;
            colorMaximumSelector.SelectedColor = Color.Transparent;
            colorMaximumSelector.Location = new Point(147, 0);
            colorMaximumSelector.MinimumSize = new Size(0, 25);
            colorMaximumSelector.Name = "colorMaximumSelector";
            colorMaximumSelector.Size = new Size(52, 25);
            colorMaximumSelector.TabIndex = 2;
            colorMaximumSelector.ColorChanged += new EventHandler(colorValueChanged);

            colorSelectorsPanel.Dock = DockStyle.Right;
            colorSelectorsPanel.Width = 200;
            colorSelectorsPanel.Controls.Add(colorMaximumSelector);
            colorSelectorsPanel.Controls.Add(colorMiddleSelector);
            colorSelectorsPanel.Controls.Add(colorMinimumSelector);

            colorPickerLabel.Location = new Point(0, 0);
            colorPickerLabel.AutoSize = true;
            colorPickerLabel.MinimumSize = new Size(0, 25);
            colorPickerLabel.Text = "simpleText";

            colorPickerPanel.Dock = DockStyle.Top;
            colorPickerPanel.Height = 25;
            colorPickerPanel.Controls.Add(colorSelectorsPanel);
            colorPickerPanel.Controls.Add(colorPickerLabel);

            colorExampleLabel.Location = new Point(0, 0);
            colorExampleLabel.AutoSize = true;
            colorExampleLabel.MinimumSize = new Size(0, 25);
            colorExampleLabel.Text = "simpleText";

            colorExampleControl.Dock = DockStyle.Right;
            colorExampleControl.Height = 25;
            colorExampleControl.BackColor = Color.AliceBlue;
            colorExampleControl.Paint += new PaintEventHandler(colorExampleControl_Paint);

            colorExamplePanel.Dock = DockStyle.Bottom;
            colorExamplePanel.Height = 25;
            colorExamplePanel.Controls.Add(colorExampleControl);
            colorExamplePanel.Controls.Add(colorExampleLabel);

            Controls.Add(colorExamplePanel);
            Controls.Add(colorPickerPanel);
            Name = "ColorGradientSelector";
            Size = new Size(400, 58);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
