/*
 * Draws an update notice in the status bar as a rounded button with an icon and localized text,
 * and starts the update launcher on click. ShowUpdate moves to the UI thread, sizes the item to
 * fit the text and icon, and marks the panel as having content. While the text is hidden, each
 * DrawContent widens the drawn part from the right by 2 pixels and shows the text once that width
 * passes the padded bounds. After that it flashes the hover background on 21 of every 40 draws
 * until the mouse hovers. RefreshLocalization sets the font and text that SetIconWidth measures.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using TalnoNor.Workspaces;
using StatusBar = OrderEntry2.StatusBarControl;
using FormatStorage = ChartStyles.BrushCache;

namespace com.TalnoNor.Trading.controls.element
{
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public partial class UpdatePanelForStatusBar : NewStatusBarPanelBase
    {
        #region --Const

        private const int ELEMENTS_PADDING = 5;

        #endregion

        #region --Fields--

        private Image _icon;

        private Pen _pen;

        private Brush _defaultBackground;

        private Brush _hoverBackground;

        private Brush _foregroundBrush;

        private Font _font;

        private readonly StringFormat _sf;

        /// <summary>
        /// Width in pixels of the right-hand part of the button drawn so far. ShowUpdate resets it
        /// to 10, and it grows by 2 per draw until it exceeds the padded bounds width.
        /// </summary>
        private int shiftSize;

        /// <summary>
        /// True while the button is still growing; in that state the icon fills the narrow
        /// rectangle and no text is drawn.
        /// </summary>
        private bool _hideText;

        private bool _needToShiftText;

        /// <summary>
        /// Counts draws while the text is visible and blinking is on; values 20 to 40 select the
        /// hover background.
        /// </summary>
        private int _textShowingDuration;

        private bool _needToShowNotification;

        private string _notificationText;

        #endregion

        #region --Constructors--

        public UpdatePanelForStatusBar(StatusBar newStatusBar) : base(newStatusBar)
        {
            shiftSize = 10;
            // One line, left, vertically centred, not clipped (no shared layout of that kind exists in this program).
            _sf = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.NoClip)
            {
                Alignment = StringAlignment.Near,
                LineAlignment = StringAlignment.Center
            };

            // ApplyTheme must run before RefreshLocalization because SetIconWidth, called at the
            // end of RefreshLocalization, reads _icon.
            ApplyTheme();
            RefreshLocalization();
        }
        #endregion //Constructors

        #region --Methods--

        public override void OnMouseClick(MouseEventArgs e = null)
        {
            // Any click starts the update launcher, whatever the mouse button.
            UpdateLauncher.Run(null);
        }

        public override bool DrawContent(Graphics gr, int leftBorder, bool shouldUpdateLocation)
        {
            if (Owner.CurrentItemHovered == this)
            {
                // Hovering stops the blinking: the counter resets and only ShowUpdate turns
                // shifting back on.
                _textShowingDuration = 0;
                _needToShiftText = false;
            }

            // Calculate current button bounds
            var target = Bounds;
            // Inflating by -5 trims 5 pixels from each side.
            target.Inflate(-ELEMENTS_PADDING, -ELEMENTS_PADDING);

            // Update location of button by parent position
            if (shiftSize <= target.Width)
            {
                // Keeps the right edge fixed and draws only the right-most shiftSize pixels; for
                // example, a 120-pixel target with shiftSize 10 is drawn from X = Right - 10.
                target.X = target.Right - shiftSize;
                target.Width = shiftSize;
            }
            else
            {
                // Once the growing width exceeds the target, the full rectangle is drawn with
                // text. shiftSize stops growing at that point, so this branch stays taken.
                _hideText = false;
            }

            // Select button's background
            var backgroundBrush = Owner.CurrentItemHovered == this ? _hoverBackground : _defaultBackground;

            // Increment duration timer and change background color for emulate periodic blinking
            if (_needToShiftText && !_hideText && _textShowingDuration >= 20 && _textShowingDuration <= 40)
            {
                backgroundBrush = _hoverBackground;

                // The reset at 40 plus the increment below start the next cycle at 1, which gives
                // 40 draws per cycle.
                if (_textShowingDuration == 40)
                {
                    _textShowingDuration = 0;
                }
            }

            // When text is shown, the icon gets its own slot 5 pixels into the button.
            Rectangle rightRec = _hideText
                ? target
                : new Rectangle(target.Location.X + ELEMENTS_PADDING, target.Location.Y, _icon.Size.Width, target.Height);

            ThemeManager.DrawButtonFrame(gr, backgroundBrush, _pen, target, null, AdvancedButtonGroupLocation.None, true, 7);
            gr.DrawImageUnscaledAndClipped(_icon, ThemeManager.GetImageRect(rightRec, _icon.Size));

            if (!_hideText && !string.IsNullOrEmpty(_notificationText))
            {
                // The text starts 3 pixels before the icon's right edge and takes the rest of the
                // button width.
                var rect2 = new Rectangle(rightRec.Right - 3, rightRec.Top, target.Width - rightRec.Width, target.Height);
                gr.DrawString(_notificationText, _font, _foregroundBrush, rect2, _sf);
            }

            if (!_hideText && _needToShiftText)
            {
                _textShowingDuration++;
            }

            if (_hideText)
            {
                // Grows by 2 pixels per draw. Starting from 10, a 100-pixel target is drawn
                // narrowed 46 times before the text appears.
                shiftSize += 2;
            }

            return true;
        }

        #region --Experimental

        public override bool HasContent => _needToShowNotification;

        public void ShowUpdate()
        {
            // A call from another thread is reposted to the owner's UI thread with BeginInvoke and
            // returns at once; a null owner skips this step.
            if (Owner != null && Owner.InvokeRequired)
            {
                Owner.BeginInvoke(new System.Action(ShowUpdate));
                return;
            }

            SetIconWidth();
            shiftSize = 10;
            _needToShiftText = _needToShowNotification = _hideText = true;
        }

        #endregion

        private void SetIconWidth()
        {
            using (var gr = Owner.CreateGraphics())
            {
                var strWidth = gr.MeasureString(_notificationText, _font).ToSize().Width;
                // The item width is the text width plus the icon width, 5 pixels on each side and
                // 8 more, with a null icon counting as zero. For example, 80-pixel text and a
                // 16-pixel icon give 80 + 16 + 10 + 8 = 114.
                ItemWidth = strWidth + (_icon != null ? _icon.Width : 0) + ELEMENTS_PADDING * 2 + 8;
            }
        }

        /// <summary>
        /// Loads icons and brushes for the update panel in status bar.
        /// </summary>
        public void ApplyTheme()
        {
            var theme = ThemeManager.GetInstance().ActiveTheme;
            var colors = theme.Colors;
            _icon = theme.GetBitmap("f_statusbar.update.png", false);
            // The pen and brushes are fetched from the brush cache by theme colour, so calling
            // ApplyTheme again picks up the active theme's colours.
            _pen = FormatStorage.GetPen(colors.StatusBar_Update_BorderColor);
            _defaultBackground = FormatStorage.GetBrush(colors.StatusBar_Update_BackgroundDefaultColor);
            _hoverBackground = FormatStorage.GetBrush(colors.StatusBar_Update_BackgroundHoverColor);
            _foregroundBrush = FormatStorage.GetBrush(colors.StatusBar_Update_ForegroundColor);
        }

        public override void RefreshLocalization()
        {
            // The status bar's own font (12px regular), the one the other status-bar panels draw with.
            _font = _parent.Font;
            _notificationText = Charting.Localization2.Translate("NewStatusBar.Update");
            // Measures the width again because the translated text can change length.
            SetIconWidth();
        }

        #endregion
    }
}
