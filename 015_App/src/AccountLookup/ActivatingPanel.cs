/*
 * Hosts a content control to the right of a 25-pixel toggle button and enables that content only
 * while the button is checked. While the button is unchecked, an overlay label stands in front of
 * the content, and clicking the label checks the button. The content is placed after a gap of
 * contentWidth pixels, and it is laid out again whenever the panel resizes or the gap changes. If
 * the content raises image-state changes, the panel repaints.
 */
namespace AccountLookup
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using com.TalnoNor.Trading.controls.AdvancedStyle;

    public partial class ActivatingPanel : UserControl, IThemeable
    {
        /// <summary>
        /// Gives callers the toggle itself; setting Checked on it runs OnActivationCheckedChanged,
        /// so the content's enabled state and the overlay follow.
        /// </summary>
        public AdvancedButton ActivationButton => activatingButton;

        public Control Content
        {
            get
            {
                return content;
            }
            set
            {
                if (content is object)
                {
                    // The old content is removed and unsubscribed before the new one is hooked, so
                    // a replaced control no longer triggers repaints.
                    Controls.Remove(content);
                    if (imageStateSource is object)
                        imageStateSource.StateChanged -= OnContentStateChanged;
                }

                if (value is object)
                {
                    content = value;
                    // The overlay is pointed at the new content here, because the constructor
                    // builds it before any content exists.
                    placeholderLabel.AttachedControl = value;
                    // New content starts enabled only if the toggle is already checked, which
                    // matches the rule kept by OnActivationCheckedChanged.
                    content.Enabled = activatingButton.Checked;
                    Controls.Add(content);
                    // Only content that implements the image-state interface is watched; for any
                    // other control imageStateSource becomes null.
                    imageStateSource = content as AppSettings.IImageStateSource;

                    if (imageStateSource is object)
                        imageStateSource.StateChanged += OnContentStateChanged;

                    LayoutContent();
                }
            }
        }

        public int ContentWidth
        {
            get
            {
                return contentWidth;
            }
            set
            {
                // A width that leaves no room past the 25-pixel button is ignored and the old one
                // is kept; with Width 200, any value of 175 or more is dropped.
                if (25 + value >= Width)
                    return;

                contentWidth = value;
                UpdateGapBounds();
                LayoutContent();
            }
        }

        public ActivatingPanel()
        {
            InitializeComponent();
            activatingButton = new AdvancedButton();
            ((ISupportInitialize)activatingButton).BeginInit();
            SuspendLayout();
            activatingButton.Cursor = Cursors.Hand;
            activatingButton.Location = new Point(0, 0);
            activatingButton.Size = new Size(25, 25);
            activatingButton.TextAlign = ContentAlignment.MiddleCenter;
            activatingButton.ImageAlign = ContentAlignment.MiddleCenter;
            activatingButton.Font = App.Runtime.ThemeManager.Current2().ThemePalette.Font_12px_bold;
            activatingButton.Click += OnActivationButtonClick;
            activatingButton.CheckedChanged += OnActivationCheckedChanged;
            activatingButton.Name = "activatingButton";
            activatingButton.AdvancedButtonStyle = AdvancedButtonStyle.GroupButton;
            activatingButton.GroupLocation = AdvancedButtonGroupLocation.Right;
            // The panel starts at the button's 25x25 size; any later resize goes through OnResize,
            // which lays out the content again.
            Size = activatingButton.Size;
            AutoScaleMode = AutoScaleMode.None;
            Controls.Add(activatingButton);
            placeholderLabel = new Overlays.OverlayLabel(content);
            placeholderLabel.Bounds = new Rectangle(140, 1, 175, 19);
            placeholderLabel.Click += OnPlaceholderClick;
            placeholderLabel.BackColor = Color.Empty;
            Controls.Add(placeholderLabel);
            ((ISupportInitialize)activatingButton).EndInit();
            ResumeLayout();
            ThemeChanged();
        }

        private void OnPlaceholderClick(object sender, EventArgs e)
        {
            // The placeholder can only activate the panel, never deactivate it.
            if (!ActivationButton.Checked)
            {
                ActivationButton.Checked = true;
                placeholderLabel.Visible = false;
            }
        }

        private void OnActivationCheckedChanged(object sender, EventArgs args)
        {
            // With no content set, nothing changes, so the overlay's visibility is left as it is.
            if (content is object)
            {
                content.Enabled = activatingButton.Checked;
                placeholderLabel.Visible = !activatingButton.Checked;
            }
        }

        private void OnActivationButtonClick(object sender, EventArgs e)
        {
            // When keepActivated is set, a click can check the button but never uncheck it.
            if (keepActivated)
            {
                if (!activatingButton.Checked)
                    activatingButton.Checked = true;
                return;
            }

            activatingButton.Checked = !activatingButton.Checked;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            LayoutContent();
            UpdateGapBounds();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
        }

        private void LayoutContent()
        {
            if (content is object)
            {
                // With contentWidth 10, the content starts at X 34 (25 + 10 - 1), one pixel inside
                // the gap, and fills the rest of the width. It is centred vertically using its
                // height from before that height is forced to 25.
                content.Location = new Point(25 + contentWidth - 1, (Height - content.Height) / 2);
                content.Width = Width - content.Location.X;
                content.Height = 25;
            }
        }

        private void UpdateGapBounds()
        {
            // The gap spans from the button's right edge across contentWidth pixels, over the full
            // panel height.
            gapBounds = new Rectangle(25, 0, contentWidth, Height);
        }

        private void OnContentStateChanged(object sender, EventArgs e)
        {
            // Refresh repaints at once, so a change in the content's image state shows straight
            // away.
            Refresh();
        }

        public void ThemeChanged()
        {
            // Reloads the bitmap from the current theme palette; the constructor calls this
            // method, and so does each theme change.
            actionImage = App.Runtime.ThemeManager.Current2().ThemePalette.GetBitmap("components.buttons.button_additional_action.png", false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components is object)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
