/*
 * Lets the user pick three colors for the minimum, middle and maximum of a gradient and shows the
 * result as a horizontal preview strip. Each selector change builds a new TextBoxColor from all
 * three colors, rebuilds the preview brush and raises GradientChanged. Assigning Gradient pushes
 * its colors into the selectors and rebuilds the brush. The control owns the brush, which is sized
 * to the fixed preview rectangle and disposed both on rebuild and in Dispose.
 */
namespace ColorGradient
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    using AccountDetails2;
    using com.TalnoNor.Trading.controls.AdvancedStyle;
    using Globals;
    using PanelNameAttribute;
    using Session;

    [DisableCodeCoverage("ColorGradientSelector")]
    public class ColorGradientSelector : UserControl, IThemeLocalizable, IMultiSelector
    {
        /// <summary>
        /// A fixed 200 by 25 area: the brush is built for it and the paint handler fills exactly
        /// this rectangle, whatever the preview panel's real size.
        /// </summary>
        private Rectangle previewBounds;
        private LinearGradientBrush gradientBrush;
        private string guid;
        private TextBoxColor gradient;
        private IContainer components;
        private BorderedPanel selectorsPanel;
        private BorderedPanel topPanel;
        private BorderedPanel bottomPanel;
        private AdvancedLabel pickerLabel;
        private AdvancedLabel exampleLabel;
        private BorderedPanel previewPanel;
        private ColorSelector minimumSelector;
        private ColorSelector middleSelector;
        private ColorSelector maximumSelector;

        public string Guid => guid;
        public TextBoxColor Gradient
        {
            get { return gradient; }
            set 
            {
                gradient = value;
                // The selectors are updated before the brush is rebuilt, because
                // SetSelectedGradient reads its colors from the selectors, not from the gradient
                // field.
                minimumSelector.SelectedColor = gradient.Minimum();
                middleSelector.SelectedColor = gradient.Middle();
                maximumSelector.SelectedColor = gradient.Maximum();
                SetSelectedGradient();
            }
        }

        public ColorGradientSelector()
        {
            InitializeComponent();
            pickerLabel.Text = Localization.GetStringForKey("ColorGradientSelector.ColorPicker.LabelText");
            exampleLabel.Text = Localization.GetStringForKey("ColorGradientSelector.ColorExample.LabelText");
            minimumSelector.Caption = Localization.GetStringForKey("ColorGradientSelector.Minimum");
            middleSelector.Caption = Localization.GetStringForKey("ColorGradientSelector.Middle");
            maximumSelector.Caption = Localization.GetStringForKey("ColorGradientSelector.Maximum");
            previewBounds = new Rectangle(0, 0, 200, 25);
        }

		private void ColorExample_Paint(object sender, PaintEventArgs e)
		{
			// Until a brush exists, nothing is drawn and the panel keeps its own back color.
			if (gradientBrush == null)
			{
				return;
			}

			Graphics gr = e.Graphics;
			gr.FillRectangle(gradientBrush, previewBounds);
			GraphicsExtensions.DrawRoundedRectangle(gr, Pens.White, previewBounds, 0, 0, 0, 0);
		}

		public event EventHandler GradientChanged;

        public void ThemeChanged()
        {
            minimumSelector.ThemeChanged();
            middleSelector.ThemeChanged();
            maximumSelector.ThemeChanged();
            this.Refresh();
        }

        private void EventColorChanged(object sender, EventArgs e)
        {
            // A fresh value is built whenever any single selector changes, using the current
            // colors of all three.
            gradient = new TextBoxColor(minimumSelector.SelectedColor, middleSelector.SelectedColor, maximumSelector.SelectedColor);
            SetSelectedGradient();
            GradientChanged?.Invoke(this, EventArgs.Empty);
        }

        private void SetSelectedGradient()
        {
            // Skips the rebuild only when all three colors are Color.Empty; the selectors start as
            // Color.Transparent, which is not Empty.
            if (minimumSelector.SelectedColor != Color.Empty || middleSelector.SelectedColor != Color.Empty || maximumSelector.SelectedColor != Color.Empty)
            {
                // Each rebuild makes a new brush, and the earlier one is disposed first.
                gradientBrush?.Dispose();
                gradientBrush = new System.Drawing.Drawing2D.LinearGradientBrush(previewBounds, minimumSelector.SelectedColor, maximumSelector.SelectedColor,
                    System.Drawing.Drawing2D.LinearGradientMode.Horizontal);
                // The blend replaces the two end colors given to the constructor, and the stops at
                // 0, 0.5 and 1 put the middle color at X 100 of the 200 px strip.
                System.Drawing.Drawing2D.ColorBlend blend = new System.Drawing.Drawing2D.ColorBlend(3);
                blend.Colors = new Color[] { minimumSelector.SelectedColor, middleSelector.SelectedColor, maximumSelector.SelectedColor };
                blend.Positions = new float[] { 0.0f, 0.5f, 1.0f };
                gradientBrush.InterpolationColors = blend;
                this.Refresh();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            if (disposing)
            {
                // The brush is not in components, so it is released here on its own and set to
                // null, which makes the paint handler skip drawing.
                gradientBrush?.Dispose();
                gradientBrush = null;
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.selectorsPanel = new BorderedPanel();
            this.topPanel = new BorderedPanel();
            this.bottomPanel = new BorderedPanel();
            this.previewPanel = new BorderedPanel();
            this.pickerLabel = new AdvancedLabel();
            this.exampleLabel = new AdvancedLabel();
            this.minimumSelector = new ColorSelector();
            this.middleSelector = new ColorSelector();
            this.maximumSelector = new ColorSelector();
            this.SuspendLayout();

            this.minimumSelector.IsFirst = true;
            this.minimumSelector.AutoSize = true;
            this.minimumSelector.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.minimumSelector.BackColor = Color.Transparent;
            this.minimumSelector.ShowCaption = true;
            this.minimumSelector.SelectedColor = Color.Transparent;
            this.minimumSelector.Location = new Point(0, 0);
            this.minimumSelector.MinimumSize = new Size(0, 25);
            this.minimumSelector.Name = "colorMinimumSelector";
            this.minimumSelector.Size = new Size(52, 25);
            this.minimumSelector.TabIndex = 0;
            this.minimumSelector.ColorChanged += EventColorChanged;

            this.middleSelector.IsFirst = false;
            this.middleSelector.AutoSize = true;
            this.middleSelector.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.middleSelector.BackColor = Color.Transparent;
            this.middleSelector.ShowCaption = true;
            this.middleSelector.SelectedColor = Color.Transparent;
            this.middleSelector.Location = new Point(74, 0);
            this.middleSelector.MinimumSize = new Size(0, 25);
            this.middleSelector.Name = "colorMiddleSelector";
            this.middleSelector.Size = new Size(52, 25);
            this.middleSelector.TabIndex = 1;
            this.middleSelector.ColorChanged += EventColorChanged;

            this.maximumSelector.IsFirst = false;
            this.maximumSelector.AutoSize = true;
            this.maximumSelector.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.maximumSelector.BackColor = Color.Transparent;
            this.maximumSelector.ShowCaption = true;
            this.maximumSelector.SelectedColor = Color.Transparent;
            this.maximumSelector.Location = new Point(147, 0);
            this.maximumSelector.MinimumSize = new Size(0, 25);
            this.maximumSelector.Name = "colorMaximumSelector";
            this.maximumSelector.Size = new Size(52, 25);
            this.maximumSelector.TabIndex = 2;
            this.maximumSelector.ColorChanged += EventColorChanged;

            this.selectorsPanel.Dock = DockStyle.Right;
            this.selectorsPanel.Width = 200;
            this.selectorsPanel.Controls.Add(this.maximumSelector);
            this.selectorsPanel.Controls.Add(this.middleSelector);
            this.selectorsPanel.Controls.Add(this.minimumSelector);

            this.pickerLabel.Location = new Point(0, 0);
            this.pickerLabel.AutoSize = true;
            this.pickerLabel.MinimumSize = new Size(0, 25);
            this.pickerLabel.Text = "simpleText";

            this.topPanel.Dock = DockStyle.Top;
            this.topPanel.Height = 25;
            this.topPanel.Controls.Add(this.selectorsPanel);
            this.topPanel.Controls.Add(this.pickerLabel);

            this.exampleLabel.Location = new Point(0, 0);
            this.exampleLabel.AutoSize = true;
            this.exampleLabel.MinimumSize = new Size(0, 25);
            this.exampleLabel.Text = "simpleText";

            this.previewPanel.Dock = DockStyle.Right;
            this.previewPanel.Height = 25;
            this.previewPanel.BackColor = Color.AliceBlue;
            this.previewPanel.Paint += ColorExample_Paint;

            this.bottomPanel.Dock = DockStyle.Bottom;
            this.bottomPanel.Height = 25;
            this.bottomPanel.Controls.Add(this.previewPanel);
            this.bottomPanel.Controls.Add(this.exampleLabel);

            this.Controls.Add(this.bottomPanel);
            this.Controls.Add(this.topPanel);
            this.Name = "ColorGradientSelector";
            this.Size = new Size(400, 58);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
