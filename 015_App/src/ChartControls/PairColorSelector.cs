/*
 * Edits a pair of colors with two color buttons side by side. The Value setter pushes a ColorPair
 * into the buttons: it hides a button whose color is empty and puts the pair's title and subtitle
 * in place of the default captions when they are set. When the user changes either button,
 * colorPair is rebuilt from that button's new color and the other half of the current pair, then
 * ColorsChanged is raised. Hint names the color on both buttons, and ThemeChanged passes the theme
 * to both buttons before repainting.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Controls2;
using Infrastructure;
using OrderEntry2;
using Resources;

namespace ChartControls
{
    [ScreenName("PairColorSelector")]
    public partial class PairColorSelector : UserControl, IThemeable, CellBase
    {
        public string Guid { get { return guid; } }
        public PairColorSelector()
        {
            guid = GuidFactory.NewGuid();
            InitializeComponent();
            // Handlers are attached only after InitializeComponent, because the buttons are
            // created there.
            firstSelector.ColorChanged += OnFirstColorChanged;
            secondSelector.ColorChanged += OnSecondColorChanged;
            // Default captions, which a later Value with a Title or Subtitle replaces.
            FirstText = Charting.Localization2.Translate("PairColorSelector.FirstText");
            SecondText = Charting.Localization2.Translate("PairColorSelector.SecondText");
        }
        public ColorPair Value
        {
            get { return colorPair; }
            set
            {
                colorPair = value;
                // This setter never sets Visible back to true, so a button hidden by one Value
                // stays hidden when a later Value has that color.
                if (colorPair.IsFirstEmpty())
                {
                    firstSelector.Visible = false;
                }
                else
                {
                    firstSelector.SelectedColor = colorPair.FirstColor;
                }
                if (colorPair.IsSecondEmpty())
                {
                    secondSelector.Visible = false;
                }
                else
                {
                    secondSelector.SelectedColor = colorPair.SecondColor;
                }
                if (colorPair.Title != null)
                {
                    FirstText = colorPair.Title;
                }
                if (colorPair.Subtitle != null)
                {
                    SecondText = colorPair.Subtitle;
                }
            }
        }
        private void OnFirstColorChanged(object sender, EventArgs e)
        {
            // Only the first color comes from the button; the second is kept from the current
            // pair.
            colorPair = new ColorPair(firstSelector.SelectedColor, colorPair.SecondColor);
            ColorsChanged?.Invoke(this, EventArgs.Empty);
        }
        private void OnSecondColorChanged(object sender, EventArgs e)
        {
            colorPair = new ColorPair(colorPair.FirstColor, secondSelector.SelectedColor);
            ColorsChanged?.Invoke(this, EventArgs.Empty);
        }
        public string FirstText { set => firstSelector.ButtonText = value; }
        public string SecondText { set => secondSelector.ButtonText = value; }
        /// <summary>
        /// Hint is stored and also copied to both buttons, so both show the same color name.
        /// </summary>
        public string Hint { get => hint; set { hint = value; firstSelector.ColorName = value; secondSelector.ColorName = value; } }
        public event EventHandler ColorsChanged;
        public void ThemeChanged()
        {
            firstSelector.ThemeChanged();
            secondSelector.ThemeChanged();
            Refresh();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// The second button starts at x 51, just inside the first button's 52-pixel width, so the
        /// pair reads as one group, with IsFirstInGroup set only on the first.
        /// </summary>
        void InitializeComponent()
        {
            firstSelector = new ColorButton();
            secondSelector = new ColorButton();
            this.SuspendLayout();
            // 
            // colorAdvancedSelector1
            // 
            firstSelector.IsFirstInGroup = true;
            firstSelector.AutoSize = true;
            firstSelector.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            firstSelector.BackColor = Color.Transparent;
            firstSelector.AllowTransparent = true;
            firstSelector.SelectedColor = Color.Transparent;
            firstSelector.Location = new Point(0, 0);
            firstSelector.MinimumSize = new Size(0, 25);
            firstSelector.Name = "colorAdvancedSelector1";
            firstSelector.Size = new Size(52, 25);
            firstSelector.TabIndex = 0;
            // 
            // colorAdvancedSelector2
            // 
            secondSelector.IsFirstInGroup = false;
            secondSelector.AutoSize = true;
            secondSelector.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            secondSelector.BackColor = Color.Transparent;
            secondSelector.AllowTransparent = true;
            secondSelector.SelectedColor = Color.Transparent;
            secondSelector.Location = new Point(51, 0);
            secondSelector.MinimumSize = new Size(0, 25);
            secondSelector.Name = "colorAdvancedSelector2";
            secondSelector.Size = new Size(35, 25);
            secondSelector.TabIndex = 1;
            // 
            // PairColorSelector
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(secondSelector);
            Controls.Add(firstSelector);
            Name = "PairColorSelector";
            Size = new Size(200, 25);
            ResumeLayout(false);
            PerformLayout();

        }
    }

}
