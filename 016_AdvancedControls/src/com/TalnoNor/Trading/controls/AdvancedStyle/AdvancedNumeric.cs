/*
 * Extends NumericUpDown with themed painting, hover and focus colouring, press-and-hold repeat,
 * per-range step sizes and a validation mode that reports an error message instead of silently
 * rewriting typed text. The constructor takes the inner button strip and text box from Controls
 * and hides the native buttons. OnPaint draws its own arrows at rectangles that OnSizeChanged
 * computes. Mouse, keyboard and wheel input all end in UpButton or DownButton, which take a step
 * from StepIncrement or the Intervals list, limit the result to the current interval and to
 * Minimum/Maximum, and then may apply EvenOddMode. Holding a button or arrow key subscribes to the
 * theme manager's shared RefreshTimer, whose ticks repeat the step with a size that grows with
 * hold time. With TradingNumeric set, each text change is parsed by TryParseValue, which sets
 * CorrectValue and the error text, while ForbideValidationText keeps the base class from rewriting
 * the text in the meantime.
 */
using System;
using Interop;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using AdvancedControls;
using App.Runtime;
using App.Shared;
using Drawing;
using com.TalnoNor.Trading.controls;

namespace com.TalnoNor.Trading.controls.AdvancedStyle
{
    [ComponentName("AdvancedNumeric")]
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public partial class AdvancedNumeric : NumericUpDown, IThemeListener, ILabeledButton, IStateImageProvider, IIdentifiedItem
    {
        /// <summary>
        /// Which input drives the hold-to-repeat timer; while it is None the tick handler is not
        /// subscribed.
        /// </summary>
        private TimerMode timerMode = TimerMode.None;
        /// <summary>
        /// Arrow currently under the mouse; kept only so OnMouseMove repaints when it changes.
        /// </summary>
        private UpDownRectangle activeRect = UpDownRectangle.None;
        /// <summary>
        /// Start value of timerInc after a press. The tick handler acts when timerInc++ &gt;= 0, so
        /// from -5 the first five ticks only count up, the sixth steps, and each tick after that
        /// steps again because timerInc is reset to 0.
        /// </summary>
        private const int TIMER_DELAY = -5;
        /// <summary>
        /// Gap in pixels between the control's right edge and the arrow column.
        /// </summary>
        private const int CONTROL_PADDING = 2;

        /// <summary>
        /// Used only when OnPaint draws the disabled or read-only text; NoWrap keeps it on one
        /// line.
        /// </summary>
        private readonly StringFormat strFormat = new StringFormat(StringFormatFlags.NoWrap);
        private Color customForeColor = Color.Empty;
        private Color customBackColor = Color.Empty;
        private Color _customDisabledForeColor = Color.Empty;
        public Color BorderColor = Color.Empty;
        public string Guid { get; }
        /// <summary>
        /// Flags read in OnLostFocus: Correct rounds the value with RoundToIncrement, and ResetText
        /// reformats the edit text from Value.
        /// </summary>
        public HitArea LostFocusAction { get; set; } = HitArea.Correct;
        /// <summary>
        /// Any negative value means no explicit rounding step, so RoundToValue then reports
        /// Increment.
        /// </summary>
        private decimal roundToValue = -1;
        /// <summary>
        /// Multiplier applied to every step read through Increment, interval steps included;
        /// base.Increment itself stays unscaled.
        /// </summary>
        public decimal Coefficient { get; set; } = 1;
        /// <summary>
        /// Ordered range table consulted by GetInterval; with more than one entry, RoundToValue
        /// follows Increment instead of roundToValue.
        /// </summary>
        public List<NumericInterval> Intervals = new List<NumericInterval>();
        /// <summary>
        /// Direction of the step in progress. It is set before the step so that Increment and
        /// CheckIntervalBorder can pass it to the interval range check, and it is reset to None
        /// afterwards.
        /// </summary>
        private UpDownType currentMoveType = UpDownType.None;
        /// <summary>
        /// Setting this raises the enter or leave handlers, so outside code can drive the hover
        /// look and StateChanged as if the mouse had moved.
        /// </summary>
        public bool IsHovered
        {
            get => mouseIn;
            set
            {
                if (value) OnMouseEnter(EventArgs.Empty);
                else OnMouseLeave(EventArgs.Empty);
            }
        }
        /// <summary>
        /// Setting this runs the focus handlers, including the rounding and reformatting
        /// OnLostFocus does, without moving real focus.
        /// </summary>
        public bool IsFocused
        {
            get => focusIn;
            set
            {
                if (value) OnGotFocus(EventArgs.Empty);
                else OnLostFocus(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Hidden from the designer and from serialization; the constructor always assigns the
        /// theme's default font.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Font Font
        {
            get => base.Font;
            set => base.Font = value;
        }

        public EvenOddMode EvenOddMode { get; set; }

        /// <summary>
        /// Child 1 of the NumericUpDown, taken in the constructor; every colour and selection
        /// change goes to this box.
        /// </summary>
        private readonly TextBox upDownEdit;
        /// <summary>
        /// Child 0, the native button strip. It is kept hidden, but its size and location define
        /// rectUp, rectDown and rectUpDown.
        /// </summary>
        private readonly Control UpDownButtons;

        /// <summary>
        /// When false, OnKeyDown swallows the minus keys so no sign can be typed.
        /// </summary>
        public bool AllowMinus = true;
        /// <summary>
        /// Set only by HideUpDownButtons. It stretches the edit box to full width, stops the arrows
        /// from being painted and disables mouse stepping.
        /// </summary>
        private bool hideUpDownButtons;
        /// <summary>
        /// Tick counter for the repeat delay; see TIMER_DELAY.
        /// </summary>
        private int timerInc;
        /// <summary>
        /// Moment the hold began; the tick handler's step size grows with the time since then.
        /// </summary>
        private DateTime startTime;
        /// <summary>
        /// Arrow key held for keyboard repeat. ProcessCmdKey starts a new repeat only while this is
        /// None.
        /// </summary>
        private Keys currentKey = Keys.None;
        private bool mouseIn;
        private bool focusIn;
        /// <summary>
        /// Point of the mouse press. The tick handler tests this point, not the current cursor, so
        /// moving the mouse during a hold does not change direction.
        /// </summary>
        private Point mousePosDown;
        private Rectangle rectUp;
        private Rectangle rectDown;
        private Rectangle rectUpDown;
        /// <summary>
        /// Raw validation result from TryParseValue and the setters; CorrectValue also folds in the
        /// custom error.
        /// </summary>
        private bool correctValue = true;

        /// <summary>
        /// Static images and brushes shared by every instance; ThemeChangedStatic reloads them all
        /// when the theme changes.
        /// </summary>
        private static Image imageArrowUpDefault;
        private static Image imageArrowUpDisabled;
        private static Image imageArrowDownDefault;
        private static Image imageArrowDownDisabled;
        private static Brush backgroundDefaultBrush;
        private static Brush backgroundDisabledBrush;
        private static Brush backgroundHoverBrush;

        private Image curImage = null;
        /// <summary>
        /// Computed once, from the culture current when the type is first used.
        /// </summary>
        private static readonly bool replacePointToComma;

        /// <summary>
        /// Owned by this control: recreated by the CustomDisabledForeColor setter and disposed in
        /// Dispose.
        /// </summary>
        private Brush customDisabledForeColorBrush = null;

        public AdvancedNumeric()
        {
            // Per-instance identifier exposed through Guid.
            Guid = SessionIdProvider.CreateSessionGuid();
            // Relies on NumericUpDown's child order: buttons at index 0 and the edit box at index
            // 1.
            UpDownButtons = Controls[0];

            upDownEdit = (TextBox)Controls[1];
            BorderStyle = BorderStyle.None;

            Font = ThemeManager.Instance.ThemeState.DefaultFont;

            AutoScaleMode = AutoScaleMode.None;

            // CtrlInc and AltInc take effect only when CustomIncrements is set.
            CtrlInc = 1;
            AltInc = 1;

            ThousandsSeparator = false;


            DoubleBuffered = true;
            this.LocationStyle = AdvancedButtonGroupLocation.None;

            // Now that UpDownButtons is assigned, this computes the arrow rectangles that the
            // earlier base-constructor call skipped.
            OnSizeChanged(EventArgs.Empty);
            ThemeChanged();
            // The native buttons are hidden and disabled, so presses in their area reach
            // OnMouseDown, which hit-tests them against rectUp and rectDown.
            UpDownButtons.Visible = false;
            UpDownButtons.Enabled = false;
            UpdateColor();

        }
        protected override void Dispose(bool disposing)
        {
            // The shared timer would otherwise keep calling pressedtimer_Tick on a disposed
            // control; removing a handler that was never added does nothing.
            ThemeManager.Instance.RefreshTimer.Tick -= pressedtimer_Tick;
            if (disposing) customDisabledForeColorBrush?.Dispose();

            base.Dispose(disposing);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            // Mono's NumericUpDown constructor sets the height, so this runs before the
            // constructor above has taken the button strip; the constructor calls it again.
            if (UpDownButtons == null)
            {
                base.OnSizeChanged(e);
                return;
            }
            // MinimumSize is set first so the text box cannot be sized below the full control
            // width.
            if (hideUpDownButtons)
            {
                Controls[1].MinimumSize = new Size(Width, Controls[1].Height);
                Controls[1].Size = Controls[1].MinimumSize;
            }

            // Example: Width 120 and a strip 16 wide put all three rectangles at x = 120 - 16 - 2
            // = 102. With a strip 20 high, rectUp covers y to y+9 and rectDown y+10 to y+19, each
            // 10 high. An odd height leaves the last row inside rectUpDown only.
            rectUp.X = rectDown.X = rectUpDown.X = Width - UpDownButtons.Width - CONTROL_PADDING;
            rectUp.Y = rectUpDown.Y = UpDownButtons.Location.Y;
            rectDown.Y = rectUp.Y + UpDownButtons.Height / 2;
            rectUp.Width = rectDown.Width = rectUpDown.Width = UpDownButtons.Width;
            rectUpDown.Height = UpDownButtons.Height;
            rectDown.Height = rectUp.Height = UpDownButtons.Height / 2;
            base.OnSizeChanged(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            // The flag is saved and restored in finally, so a caller that had already set it keeps
            // it set.
            var prevForbideValidationText = ForbideValidationText;
            try
            {
                // In TradingNumeric mode this stops ValidateEditText and UpdateEditText from
                // reparsing or rewriting the text while the value is rounded and reformatted.
                ForbideValidationText = true;
                // Records the value as it was before RoundToIncrement changes it.
                BeforeRoundValue = Value;
                base.OnLostFocus(e);

                if (LostFocusAction.HasFlag(HitArea.Correct)) RoundToIncrement();
                // Formats with the interval-aware DecimalPlaces and strips group separators. For
                // example, 1234.5 with two places gives "1,234.50" in a comma-grouping culture and
                // "1234.50" after the replace.
                if (LostFocusAction.HasFlag(HitArea.ResetText)) upDownEdit.Text = Value.ToString($"N{DecimalPlaces}").Replace(CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator, "");

                
                // Hover is cleared too, so the colours fall back to the normal state.
                mouseIn = focusIn = false;

                UpdateColor();

                Refresh();

                // Ends any mouse or keyboard repeat so ticks stop once focus leaves.
                ChangePressedTimer(TimerMode.None);
                currentKey = Keys.None;
                // Passing true moves a value that breaks the even/odd rule upward.
                CorrectionValueInEvenOddMode(true);
            }
            catch { }
            finally
            {
                ForbideValidationText = prevForbideValidationText;
                // Raised even when an exception in the try block was swallowed.
                StateChanged?.Invoke(this, e);
            }

            // Runs after the flag is restored, so it is blocked only if the flag was already set
            // before focus was lost.
            if (CorrectValue) UpdateEditText();
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            
            UpdateColor();

            Refresh();
            StateChanged?.Invoke(this, e);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            
            // Focus is moved from the control to its edit box.
            Select();
            focusIn = true;

            UpdateColor();
            // Deferred with BeginInvoke so the selection is made after the current message has
            // been handled.
            BeginInvoke(new Action(() => { upDownEdit.SelectAll(); }));

            Refresh();
            StateChanged?.Invoke(this, e);
        }

        static AdvancedNumeric()
        {
            try
            {
                // With a comma decimal separator, ProcessCmdKey maps the keypad decimal key to the
                // comma key; if the lookup throws, the flag stays false.
                replacePointToComma = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",";
            }
            catch { }

            ThemeChangedStatic();
            // Registers the static reload so shared images follow later theme changes.
            // Per-instance colours are refreshed separately through ThemeChanged.
            ThemeManager.Instance.AddThemeHandler(ThemeChangedStatic);
        }

        public static void ThemeChangedStatic()
        {
            imageArrowUpDefault = ThemeManager.Instance.ActiveTheme.GetBitmap("components.numeric.30x15_icon_numeric_arrowup_default.png", false);
            imageArrowUpDisabled = ThemeManager.Instance.ActiveTheme.GetBitmap("components.numeric.30x15_icon_numeric_arrowup_disabled.png", false);
            imageArrowDownDefault = ThemeManager.Instance.ActiveTheme.GetBitmap("components.numeric.30x15_icon_numeric_arrowdown_default.png", false);
            imageArrowDownDisabled = ThemeManager.Instance.ActiveTheme.GetBitmap("components.numeric.30x15_icon_numeric_arrowdown_disabled.png", false);
            backgroundDefaultBrush = ThemeManager.Instance.ActiveTheme.Brushes.Header_VertGradient_Default;
            backgroundHoverBrush = ThemeManager.Instance.ActiveTheme.Brushes.Header_VertGradient_Hover;
            backgroundDisabledBrush = ThemeManager.Instance.ActiveTheme.Brushes.Header_VertGradient_Disabled;
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);

            mouseIn = true;

            UpdateColor();

            Refresh();
            StateChanged?.Invoke(this, e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            // Moving onto the child text box also raises MouseLeave here, so a cursor still inside
            // the edit box's bounds keeps the hover state.
            if (RectangleToScreen(Controls[1].Bounds).Contains(Cursor.Position)) mouseIn = true;
            else mouseIn = false;

            UpdateColor();
            // Clears the hovered arrow so no stale arrow state remains after the mouse leaves.
            activeRect = UpDownRectangle.None;
            Refresh();
            StateChanged?.Invoke(this, e);
        }

        public AdvancedButtonGroupLocation LocationStyle { get; set; }

        public override Color BackColor
        {
            get => base.BackColor;
            // Ignored; colours come from the theme through UpdateColor, and CustomBackColor is the
            // way to override them.
            set { } // do nothing
        }

        public override Color ForeColor
        {
            get => base.ForeColor;
            // Ignored like BackColor; use CustomForeColor.
            set { } // do nothing
        }

        public virtual Color CustomForeColor
        {
            get => customForeColor;
            set
            {
                customForeColor = value;
                UpdateColor();
            }
        }

        public virtual Color CustomBackColor
        {
            get => customBackColor;
            set
            {
                customBackColor = value;
                UpdateColor();
            }
        }

        public Color CustomDisabledForeColor
        {
            get => _customDisabledForeColor;
            set
            {
                // An unchanged value returns early, so the brush is not recreated.
                if (_customDisabledForeColor == value) return;

                _customDisabledForeColor = value;

                customDisabledForeColorBrush?.Dispose();
                // Transparent or Empty clears the brush, and OnPaint then falls back to the
                // theme's brush.
                if (_customDisabledForeColor != Color.Transparent && _customDisabledForeColor != Color.Empty)
                    customDisabledForeColorBrush = new SolidBrush(_customDisabledForeColor);
                else
                    customDisabledForeColorBrush = null;

                // Only a repaint is needed, because this colour is used only where OnPaint draws
                // the disabled or read-only text.
                Invalidate();
            }
        }
        /// <summary>
        /// Picks edit-box colours in priority order: disabled or read-only, then focused, then
        /// hovered, then normal. Custom colours, unless Empty or Transparent, then override the
        /// theme's choice.
        /// </summary>
        private void UpdateColor()
        {
            var upDownButtonsVisible = true;

            var color = ThemeManager.Instance.ActiveTheme.Colors.TextBox_BackGround_Color;
            var color2 = ThemeManager.Instance.ActiveTheme.Colors.TextBox_ForeGround_Color;

            if (!Enabled || ReadOnly)
            {
                color = ThemeManager.Instance.ActiveTheme.Colors.AdvancedNumeric_BackgroundDisabledColor;

                color2 = ThemeManager.Instance.ActiveTheme.Colors.AdvancedNumeric_ForegroundDisabledColor;

                // Only a disabled control hides the edit box (the flag is applied to
                // upDownEdit.Visible below); OnPaint then draws the text itself.
                if (!Enabled) upDownButtonsVisible = false;
            }
            else if (focusIn)
            {
                color = ThemeManager.Instance.ActiveTheme.Colors.TextBox_BackGround_Active_Color;
                color2 = ThemeManager.Instance.ActiveTheme.Colors.TextBox_ForeGround_Active_Color;
            }
            else if (mouseIn)
            {
                color = ThemeManager.Instance.ActiveTheme.Colors.TextBox_BackGround_Hover_Color;
                color2 = ThemeManager.Instance.ActiveTheme.Colors.TextBox_ForeGround_Hover_Color;
            }

            if (customForeColor != Color.Empty && customForeColor != Color.Transparent)
                color2 = customForeColor;
            if (customBackColor != Color.Empty && customBackColor != Color.Transparent)
                color = customBackColor;


            // The edit box is touched only once the NumericUpDown children exist.
            if (Controls.Count > 1)
            {
                upDownEdit.BackColor = color;
                upDownEdit.ForeColor = color2;

                upDownEdit.Visible = upDownButtonsVisible;
            }

        }

        /// <summary>
        /// Reports Color.Empty until the edit box has been taken.
        /// </summary>
        public Color NumericBackColor => upDownEdit != null ? upDownEdit.BackColor : Color.Empty;

        /// <summary>
        /// Sets the flag and re-runs the layout; no method here sets the flag back.
        /// </summary>
        public void HideUpDownButtons()
        {
            hideUpDownButtons = true;
            OnSizeChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Starting a mode subscribes to the shared RefreshTimer and records the start time. None
        /// unsubscribes and resets the tick counter. The native update-state calls bracket the
        /// repeat.
        /// </summary>
        private void ChangePressedTimer(TimerMode TimerMode)
        {
            timerMode = TimerMode;
            if (timerMode != TimerMode.None)
            {
                NativeMethods.TextBoxSetUpdateState(upDownEdit.Handle);

                ThemeManager.Instance.RefreshTimer.Tick += pressedtimer_Tick;
                startTime = DateTime.Now;
            }
            else
            {
                // Reading Handle after disposal throws ObjectDisposedException, so the reset is
                // skipped once the control is disposed.
                if (!IsDisposed) NativeMethods.TextBoxResetUpdateState(upDownEdit.Handle);

                timerInc = 0;
                ThemeManager.Instance.RefreshTimer.Tick -= pressedtimer_Tick;
            }
        }

        /// <summary>
        /// Called on theme change for this instance; the shared images are reloaded by
        /// ThemeChangedStatic.
        /// </summary>
        public void ThemeChanged()
        {
            UpdateColor();
            Refresh();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // In design mode the stock NumericUpDown painting is used.
            if (AdvancedForm.myDesignMode)
            {
                base.OnPaint(e);
                return;
            }

            // Background choice: the disabled brush when disabled or read-only, the hover brush
            // when hovered or focused, otherwise the default brush.
            Brush backgroundBrush = backgroundDefaultBrush;

            if (!Enabled || ReadOnly)
            {
                backgroundBrush = backgroundDisabledBrush;
            }
            else
            {
                if (mouseIn || focusIn)
                {
                    backgroundBrush = backgroundHoverBrush;
                }
                else
                {
                    backgroundBrush = backgroundDefaultBrush;
                }
            }

            // Fills the whole client area; the edit box child covers its own part.
            e.Graphics.FillRectangle(backgroundBrush, ClientRectangle);

            // The arrows are drawn from the shared images at fixed offsets from rectUpDown;
            // nothing is drawn after HideUpDownButtons.
            if (!hideUpDownButtons)
            {
                Image imageUpEnabled;
                Image imageDownEnabled;

                if (Enabled)
                {
                    imageUpEnabled = imageArrowUpDefault;
                    imageDownEnabled = imageArrowDownDefault;
                }
                else
                {
                    imageUpEnabled = imageArrowUpDisabled;
                    imageDownEnabled = imageArrowDownDisabled;
                }

                e.Graphics.DrawImage(imageUpEnabled, rectUpDown.X - 8, rectUpDown.Y - 4);
                e.Graphics.DrawImage(imageDownEnabled, rectUpDown.X - 8, rectUpDown.Y + 7);
            }

            if (!Enabled || ReadOnly)
            {
                Brush fg = customDisabledForeColorBrush ?? ThemeManager.Instance.ActiveTheme.Brushes.ArrowFile;

                // The text rectangle spans the edit box plus the button strip's width, so disabled
                // text is not cut off where the buttons would be.
                Rectangle txtBounds = new Rectangle(upDownEdit.Bounds.X - 2, upDownEdit.Bounds.Y, upDownEdit.Bounds.Width + UpDownButtons.Bounds.Width, upDownEdit.Bounds.Height);
                e.Graphics.DrawString(Text, ThemeManager.Instance.ThemeState.DefaultFont, fg, txtBounds, strFormat);
            }
        }

        /// <summary>
        /// State image priority: disabled, then error (only in TradingNumeric mode), then editing
        /// (focused), then hover, then normal. The images are AdvancedTextBox's shared statics.
        /// </summary>
        private void SetCurrentImage()
        {
            if (!Enabled)
            {
                curImage = AdvancedTextBox.disabledStateImage;
                return;
            }
            if (TradingNumeric && !CorrectValue)
            {
                curImage = AdvancedTextBox.errorStateImage;
                return;
            }
            if (focusIn)
            {
                curImage = AdvancedTextBox.editingStateImage;
                return;
            }
            if(mouseIn)
            {
                curImage = AdvancedTextBox.hoverStateImage;
                return;
            }

            curImage = AdvancedTextBox.normalStateImage;
            return;
        }


        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Presses are ignored entirely, and base is not called, while a keyboard repeat runs,
            // for buttons other than left, or after HideUpDownButtons.
            if (timerMode != TimerMode.KeyboardTimer && e.Button == MouseButtons.Left && !hideUpDownButtons)
            {
                base.OnMouseDown(e);

                if (!Focused) Focus();

                mousePosDown = e.Location;
                // Resets the delay so the first repeat waits the full TIMER_DELAY ticks.
                timerInc = TIMER_DELAY;

                // One step happens at once; the timer below supplies the repeats.
                if (rectUp.Contains(e.Location)) UpButton();
                else if (rectDown.Contains(e.Location)) DownButton();

                // The repeat starts for any press inside the strip. A press on the odd leftover
                // row under rectDown starts the timer, but no rectangle matches in the tick
                // handler, so no step follows.
                if (rectUpDown.Contains(mousePosDown))
                    ChangePressedTimer(TimerMode.MouseTimer);

                StateChanged?.Invoke(this, e);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (!hideUpDownButtons && e.Button == MouseButtons.Left)
            {
                // Only a mouse-started repeat ends here; OnKeyUp ends a keyboard repeat.
                if (timerMode == TimerMode.MouseTimer)
                {
                    ChangePressedTimer(TimerMode.None);
                    mousePosDown = Point.Empty;
                    Refresh();
                }
            }
            StateChanged?.Invoke(this, e);
        }

        private void pressedtimer_Tick(object sender, EventArgs e)
        {
            // While ReadOnly, ticks neither count nor step.
            if (ReadOnly) return;

            if (timerInc++ >= 0)
            {
                timerInc = 0;

                // The direction comes from the pressed rectangle or the held key; if neither
                // matches, currentMoveType stays None and nothing steps.
                if (rectUp.Contains(mousePosDown) || currentKey == Keys.Up) currentMoveType = UpDownType.Up;
                else if (rectDown.Contains(mousePosDown) || currentKey == Keys.Down) currentMoveType = UpDownType.Down;

                // Read after the direction is set, so an interval step is looked up with the
                // direction taken into account.
                var increment = Increment;

                // The step is Increment × (seconds held + 1), rounded to a multiple of Increment.
                // Example with Increment 0.5: held 2.3 s gives 3.3 × 0.5 = 1.65, then 1.65 / 0.5 =
                // 3.3, which rounds to 3, so 1.5. Held 0.2 s gives 0.6, which becomes 0.5.
                var result = RoundTo((decimal)((DateTime.Now - startTime).TotalSeconds + 1) * increment, increment);

                if (currentMoveType == UpDownType.Up)
                {
                    // The private overloads are called directly, so repeats skip the EvenOddMode
                    // correction that the public UpButton and DownButton apply.
                    UpButton(result);
                }
                else if (currentMoveType == UpDownType.Down)
                {
                    DownButton(result);
                }
                currentMoveType = UpDownType.None;
            }
        }
       
       
        #region Текст ошибки

        /// <summary>
        /// errorText holds the message from TryParseValue. CustomErrorText, set by callers, takes
        /// precedence in ErrorText and the tooltip.
        /// </summary>
        private string errorText;
        private string CustomErrorHeaderText;

        public void SetCustomErrorHeader(string text)
        {
            if (CustomErrorHeaderText != text)
            {
                CustomErrorHeaderText = text;
                // This stores the value CorrectValue already reports, to re-run the tooltip and
                // events with the new header; while a custom error is set, it stores false in
                // correctValue.
                CorrectValue = string.IsNullOrEmpty(CustomErrorText) && correctValue;
            }
        }
        private string CustomErrorText;

        public void SetCustomError(string errorText)
        {
            if (CustomErrorText != errorText)
            {
                // When the control is currently valid, an old parse message is cleared so that
                // removing the custom error later cannot bring it back.
                if (CorrectValue) this.errorText = string.Empty;

                CustomErrorText = errorText;
                // A non-empty custom error makes the value invalid. Clearing it gives valid when
                // the raw flag was true or no parse message is left.
                CorrectValue = string.IsNullOrEmpty(CustomErrorText) && (correctValue || string.IsNullOrEmpty(this.errorText));
            }
        }

        /// <summary>
        /// Empty while valid; otherwise the custom text if present, else the parse message.
        /// </summary>
        public string ErrorText => 
            !CorrectValue 
                ? !string.IsNullOrEmpty(CustomErrorText)? CustomErrorText : errorText
                : string.Empty;

        public void RemoveCustomError()
        {
            CustomErrorText = null;
            // CustomErrorText is already null here, so CorrectValue reads as correctValue; the
            // result is valid if the raw flag was true or there is no parse message.
            CorrectValue = string.IsNullOrEmpty(this.errorText) || CorrectValue;
        }

        public bool HasCustomError => !string.IsNullOrEmpty(CustomErrorText);

        #endregion

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            var curActiveRect = UpDownRectangle.None;
            if (rectUp.Contains(e.Location))
                curActiveRect = UpDownRectangle.Up;
            else if (rectDown.Contains(e.Location)) curActiveRect = UpDownRectangle.Down;

            // Repaints only when the hovered arrow changes, not on every move.
            if (activeRect != curActiveRect)
            {
                activeRect = curActiveRect;
                Refresh();
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // With IsPlusMinusIncrementEnabled the plus and minus keys step the value (up and down
            // by the increment) instead of being typed.
            if (IsPlusMinusIncrementEnabled && e.Modifiers == Keys.None)
            {
                if (e.KeyCode == Keys.Add || e.KeyCode == Keys.Oemplus)
                {
                    UpButton();
                    e.SuppressKeyPress = true;
                    return;
                }
                if (e.KeyCode == Keys.Subtract || e.KeyCode == Keys.OemMinus)
                {
                    DownButton();
                    e.SuppressKeyPress = true;
                    return;
                }
            }

            // Only keystrokes are filtered; the check runs after the plus/minus stepping above.
            if (!AllowMinus)
            {
                if (e.KeyCode == Keys.Subtract || e.KeyCode == Keys.OemMinus)
                {
                    e.SuppressKeyPress = true;
                    return;
                }
            }

            // Ctrl or Alt with Up takes a single step with no repeat; with CustomIncrements,
            // StepIncrement picks CtrlInc or AltInc. A bare Up never gets here because
            // ProcessCmdKey consumes it first.
            if (e.KeyCode == Keys.Up && e.Modifiers == Keys.Control || e.KeyCode == Keys.Up && e.Modifiers == Keys.Alt)
            {
                UpButton();
                e.SuppressKeyPress = true;
                return;
            }

            if (e.KeyCode == Keys.Down && e.Modifiers == Keys.Control || e.KeyCode == Keys.Down && e.Modifiers == Keys.Alt)
            {
                DownButton();
                e.SuppressKeyPress = true;
                return;
            }

            // Enter rounds to RoundToValue, records the rounded value and suppresses the
            // character. It applies the even/odd rule upward, then still passes the key to base.
            if (e.KeyCode == Keys.Return)
            {
                RoundToIncrement();
                BeforeRoundValue = Value;
                e.SuppressKeyPress = true;

                CorrectionValueInEvenOddMode(true);
            }

            base.OnKeyDown(e);
        }
     
        protected override void WndProc(ref Message m)
        {
            try
            {
                // When the control is disabled, the wheel message goes to base unchanged.
                if (m.Msg == NativeMethods.WM_MOUSEWHEEL && Enabled)
                {
                    if (timerMode == TimerMode.None && AllowWheel)
                    {
                        // The high word of wParam is the signed wheel delta. A positive delta
                        // steps up. The wheel is ignored while a button or key repeat is active, or AllowWheel is off.
                        if ((short) NativeMethods.HighWord(m.WParam) > 0)
                            UpButton();
                        else
                            DownButton();
                    }
                    // Returns even when the wheel was ignored, so base never steps on its own.
                    return;
                }

                // Message 0x0083 (WM_NCCALCSIZE) is answered with its LParam zeroed: no non-client
                // area is computed, and the default handler is not handed the zeroed pointer.
                if (m.Msg == 0x0083)
                {
                    m.LParam = IntPtr.Zero;
                    m.Result = IntPtr.Zero;
                    return;
                }
            }
            catch { }

            // Reached by every other message, and also after an exception in the handling above
            // was swallowed.
            base.WndProc(ref m);
        }

        public decimal CtrlInc { get; set; }
        public decimal AltInc { get; set; }

        /// <summary>
        /// When set, a step taken with Ctrl held moves by CtrlInc and one with Alt or Shift held by
        /// AltInc; otherwise (and with no modifier) every step is Increment.
        /// </summary>
        public bool CustomIncrements { get; set; }

        /// <summary>When set, the + and - keys (main keyboard or keypad) step the value instead of typing a sign.</summary>
        public bool IsPlusMinusIncrementEnabled { get; set; }

        /// <summary>
        /// With CustomIncrements, Ctrl is tested first, so Ctrl+Alt uses CtrlInc. Otherwise the
        /// result is the Increment property, which includes Coefficient and any interval step.
        /// </summary>
        private decimal StepIncrement()
        {
            if (CustomIncrements)
            {
                Keys modifiers = ModifierKeys;
                if ((modifiers & Keys.Control) != 0)
                    return CtrlInc;
                if ((modifiers & (Keys.Alt | Keys.Shift)) != 0)
                    return AltInc;
            }
            return Increment;
        }

        public override void UpButton()
        {
            // Read-only controls ignore every public step, whether from a key, the wheel or a
            // click.
            if (ReadOnly) return;

            // Set before StepIncrement so Increment's interval lookup knows the direction.
            currentMoveType = UpDownType.Up;
            var increment = StepIncrement();

            UpButton(increment);

            // Parity is corrected upward after a public step.
            CorrectionValueInEvenOddMode(true);
        }

        private void UpButton(decimal customIncrement)
        {
            // Typed but unparsed text is parsed first, so the step starts from what the user sees.
            if (UserEdit)
            {
                ParseEditText();
            }

            var val = Value;

            try
            {
                val = Value + customIncrement;
                // The interval is found from the old value, so a step stops at that interval's
                // edge. Example: an interval ending at 10, value 9.5 and step 1 give 10.5, which
                // is cut to 10.
                CheckIntervalBorder(ref val, Value);

                if (val > Maximum)
                    val = Maximum;
            }
            catch (OverflowException)
            {
                // Decimal overflow near decimal.MaxValue lands on Maximum.
                val = Maximum;
            }
            Value = val;

            // Reads the interval-aware DecimalPlaces for the new value and writes it into
            // base.DecimalPlaces, so the text is shown with that interval's precision.
            var dp = DecimalPlaces;
            DecimalPlaces = dp;
            currentMoveType = UpDownType.None;
        }


        public override void DownButton()
        {
            if (ReadOnly) return;

            currentMoveType = UpDownType.Down;
            var increment = StepIncrement();


            DownButton(increment);

            // Parity is corrected downward after a public step.
            CorrectionValueInEvenOddMode(false);
        }

        private void DownButton(decimal customIncrement)
        {
            if (UserEdit)
            {
                ParseEditText();
            }

            var val = Value;
            try
            {
                // The mirror of UpButton: limited to the old value's interval lower bound and then
                // to Minimum.
                val = Value - customIncrement;
                CheckIntervalBorder(ref val, Value);
                if (val < Minimum)
                    val = Minimum;
            }
            catch (OverflowException)
            {
                // Decimal overflow near decimal.MinValue lands on Minimum.
                val = Minimum;
            }
            Value = val;

            var dp = DecimalPlaces;
            DecimalPlaces = dp;
            currentMoveType = UpDownType.None;
        }

        /// <summary>
        /// Rounds to the nearest multiple, with halves away from zero. A zero step or zero number
        /// is returned unchanged. Any result smaller in magnitude than the step becomes +roundTo,
        /// even for negative input. Examples: 2.5 with step 1 gives 3; 7 with step 5 gives 1.4,
        /// which rounds to 1, so 5; -0.2 with step 1 gives 0, which becomes 1.
        /// </summary>
        public static decimal RoundTo(decimal number, decimal roundTo)
        {
            if (roundTo == decimal.Zero) return number;

            if (number == decimal.Zero) return number;
            decimal result = Math.Round(number / roundTo, MidpointRounding.AwayFromZero) * roundTo;


            if (Math.Abs(result) < roundTo)
                return roundTo;
            return result;
        }

        /// <summary>
        /// The same rule for doubles; the negated comparison also sends a NaN result to roundTo.
        /// </summary>
        public static double RoundTo(double number, double roundTo)
        {
            if (roundTo == 0) return number;

            if (number == 0d) return number;
            double result = Math.Round(number / roundTo, MidpointRounding.AwayFromZero) * roundTo;


            if (!(Math.Abs(result) >= roundTo))
                return roundTo;
            return result;
        }

        public decimal BeforeRoundValue { get; set; }

        /// <summary>
        /// Works on the value truncated toward zero, so 4.5 in EvenMode is set to 4 even though 4
        /// already fits. Odd 3 in EvenMode becomes 4 going up and 2 going down; negative odd values
        /// give remainder -1 and are also treated as odd.
        /// </summary>
        private void CorrectionValueInEvenOddMode(bool up)
        {
            if (EvenOddMode == EvenOddMode.None) return;

            int curNumericValue = (int)Value;

            if (EvenOddMode == EvenOddMode.EvenMode && curNumericValue % 2 != 0)
            {
                if (up) curNumericValue++;
                else curNumericValue--;
            }

            if (EvenOddMode == EvenOddMode.OddMode && curNumericValue % 2 == 0)
            {
                if (up)
                    curNumericValue++;
                else
                    curNumericValue--;
            }

            // Stepping past a bound goes back two. Example: EvenMode, Maximum 5, value 5 going up
            // gives 6, which is above 5, so 4.
            if (up && curNumericValue > Maximum) curNumericValue -= 2;
            if (!up && curNumericValue < Minimum) curNumericValue += 2;

            // A result still outside the range leaves Value untouched.
            if (curNumericValue <= Maximum && curNumericValue >= Minimum) Value = curNumericValue;
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            // Releasing the held arrow ends the keyboard repeat, rounds the result and records it
            // as BeforeRoundValue.
            if (timerMode == TimerMode.KeyboardTimer)
            {
                if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up)
                {
                    ChangePressedTimer(TimerMode.None);
                    currentKey = Keys.None;
                    RoundToIncrement();
                    BeforeRoundValue = Value;
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Rounds to RoundToValue and then clamps. Example: 7.3 with step 0.5 rounds to 7.5, and a
        /// Maximum of 7.4 gives 7.4, which is not a multiple of the step.
        /// </summary>
        public void RoundToIncrement()
        {
            decimal rounded = RoundTo(Value, RoundToValue);

            if (rounded < Minimum) Value = Minimum;
            else if (rounded > Maximum) Value = Maximum;
            else Value = rounded;

            var dp = DecimalPlaces;
            DecimalPlaces = dp;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public decimal RoundToValue
        {
            get
            {
                // Falls back to the Increment property, with Coefficient and interval step, when
                // no explicit step is set or several intervals exist.
                if (roundToValue < decimal.Zero || (Intervals != null && Intervals.Count > 1))
                    return Increment;
                return roundToValue;
            }
            set
            {
                roundToValue = value;
                // In TradingNumeric mode the current text is re-checked against the new step at
                // once.
                if (TradingNumeric) TryParseValue();
            }
        }

        public new decimal Maximum
        {
            get => base.Maximum;
            set
            {
                try
                {
                    // While the base setter runs, ValidateEditText and UpdateEditText skip their
                    // work when the control is focused, so changing a limit does not rewrite text
                    // being typed; finally clears the flag even on exceptions.
                    scipValidation = true;
                    base.Maximum = value;
                }
                finally
                {
                    scipValidation = false;
                }
            }
        }

        public new decimal Minimum
        {
            get => base.Minimum;
            set
            {
                try
                {
                    // Same guard as Maximum.
                    scipValidation = true;
                    base.Minimum = value;
                }
                finally
                {
                    scipValidation = false;
                }
            }
        }

        
        public new decimal Increment
        {
            get
            {
                // The result is base step × Coefficient, replaced by interval step × Coefficient
                // when Value falls in an interval.
                var result = base.Increment;
                result *= Coefficient;

                var tmp = ForbideValidationText;
                // The Value getter can validate pending user text, so in TradingNumeric mode the
                // flag blocks that reparse during the lookup.
                if (TradingNumeric) ForbideValidationText = true;

                var interval = GetInterval(Value);
                if (interval != null)
                {
                    result = interval.Step * Coefficient;
                    // The getter also writes the raw interval step into base.Increment, so
                    // base-class stepping uses the interval's step.
                    Increment = interval.Step;
                }
                if (TradingNumeric) ForbideValidationText = tmp;

                return result;
            }
            set => base.Increment = value;
        }

        public new int DecimalPlaces
        {
            get
            {
                var tmp = ForbideValidationText;
                if (TradingNumeric) ForbideValidationText = true;

                var result = base.DecimalPlaces;
                // Uses the direction-free range check, since precision should not depend on which
                // way the value is moving.
                var interval = GetInterval(Value, true);
                if (interval != null) result = interval.DecimalPlaces;

                // Restored in every mode; outside TradingNumeric it was not changed, so this is a
                // no-op.
                ForbideValidationText = tmp;
                return result;
            }
            set => base.DecimalPlaces = value;
        }

        private NumericInterval GetInterval(decimal value, bool forDecimalPlaces = false)
        {
            // Returns the first interval in list order whose range check passes. Beyond the last
            // upper bound it returns the last entry, and at or below the first lower bound the
            // first entry; these fallbacks treat the list as ascending. A value in a gap gets
            // null.
            if (Intervals == null || Intervals.Count == 0)  return null;

            for (int i = 0; i < Intervals.Count; i++)
            {
                var result = forDecimalPlaces ? Intervals[i].IsInRange(value): Intervals[i].IsInRange(value, currentMoveType);
                if (result) return Intervals[i];
            }

            if (value >= Intervals[Intervals.Count - 1].UpperBound) return Intervals[Intervals.Count - 1];
            else if (value <= Intervals[0].LowerBound) return Intervals[0];

            return null;
        }

        /// <summary>
        /// Limits newValue to the bound of the old value's interval in the direction of movement;
        /// without an interval or a direction, nothing changes.
        /// </summary>
        private void CheckIntervalBorder(ref decimal newValue, decimal value)
        {
            var interval = GetInterval(value);
            if (interval == null) return;

            if (currentMoveType == UpDownType.Up && newValue > interval.UpperBound) newValue = interval.UpperBound;
            if (currentMoveType == UpDownType.Down && newValue < interval.LowerBound) newValue = interval.LowerBound;
        }

        public decimal PositiveInfinity
        {
            get
            {
                // 1 at scale 27 is 1e-27, so this returns 1 / 1e-27 = 1e27, a large finite decimal
                // and not a true infinity.
                decimal small = new decimal(1, 0, 0, false, 27);
                decimal large = decimal.One / small;
                return large;
            }
        }

        public decimal NegativeInfinity
        {
            get
            {
                // Gives -1e27 the same way.
                decimal small = new decimal(1, 0, 0, false, 27);
                decimal large = decimal.MinusOne / small;
                return large;
            }
        }

        private bool scipValidation;
        private bool tradingNumeric;

        protected override void ValidateEditText()
        {
            // Skipped while TradingNumeric code is parsing or formatting itself, and while a limit
            // changes during focus.
            if (TradingNumeric && this.ForbideValidationText) return;
            if (focusIn && scipValidation) return;
            base.ValidateEditText();
        }

       

        // ReSharper disable once MemberCanBePrivate.Global
        public void ForceSetValue(decimal value)
        {
            // Writes Text only and does not assign Value. In TradingNumeric mode, OnTextChanged's
            // parse then carries valid text into Value.
            var prevForbideValidationText = ForbideValidationText;
            ForbideValidationText = true;
            Text = value.ToString($"N{DecimalPlaces}").Replace(CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator, "");
            ForbideValidationText = prevForbideValidationText;
        }

        // ReSharper disable once MemberCanBePrivate.Global
        public decimal ForceGetValue()
        {
            // Returns 0 when parsing fails. FormKC maps compatibility characters such as
            // full-width digits to plain ones, and NumberStyles.Any accepts group separators and
            // currency signs.
            decimal value = 0;
            decimal.TryParse(Text.Normalize(NormalizationForm.FormKC), NumberStyles.Any, CultureInfo.CurrentCulture.NumberFormat, out value);
            return value;
        }

        private bool ForbideValidationText;
        public bool TradingNumeric
        {
            get => tradingNumeric;
            set
            {
                tradingNumeric = value;
                // Turning the mode on validates the current text immediately.
                if (tradingNumeric) TryParseValue();
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            var tmp = ForbideValidationText;

            // Held during the base call so TextChanged handlers that read Value do not trigger the
            // base reparse; restored only in this branch because only this branch set it.
            if (this.TradingNumeric) this.ForbideValidationText = true;

            base.OnTextChanged(e);

            if (TradingNumeric)
            {
                TryParseValue();
                ForbideValidationText = tmp;
            }
        }

        /// <summary>
        /// The raw edit-box text, which may differ from Value while invalid.
        /// </summary>
        public string TextBoxText => upDownEdit.Text;

        /// <summary>
        /// Parses Text without group separators, so "1,234" in a comma-grouping culture gets the
        /// not-a-number message. Checks run in order: below Minimum, above Maximum, not a multiple
        /// of RoundToValue. Invalid text leaves Value unchanged.
        /// </summary>
        private void TryParseValue()
        {
            decimal value = 0;
            if (decimal.TryParse(Text.Normalize(NormalizationForm.FormKC), NumberStyles.Any & ~NumberStyles.AllowThousands, CultureInfo.CurrentCulture.NumberFormat, out value))
            {
                var val = value;
                var forbid = ForbideValidationText;
                try
                {
                    var format = $"N{DecimalPlaces}";
                    if (val < Minimum)
                    {
                        errorText = ThemeManager.Instance.LookupText("UserControl.AdvancedNumeric.ValueLessMin") + Minimum.ToString(format);
                        CorrectValue = false;
                    }
                    else if (val > Maximum)
                    {
                        errorText = ThemeManager.Instance.LookupText("UserControl.AdvancedNumeric.ValueGreaterMax") + Maximum.ToString(format);
                        CorrectValue = false;
                    }
                    else if (RoundToValue != decimal.Zero && val % RoundToValue != 0)
                    {
                        errorText = ThemeManager.Instance.LookupText("UserControl.AdvancedNumeric.ValueNotMultiple") + RoundToValue.ToString(format);
                        CorrectValue = false;
                    }
                    else
                    {
                        // Value is assigned with the flag on so the setter does not rewrite the
                        // text the user is typing.
                        ForbideValidationText = true;
                        this.Value = val;
                        ForbideValidationText = forbid;
                        CorrectValue = true;
                    }
                }
                catch
                {
                    // Any exception from the checks or the Value setter becomes the generic
                    // incorrect-value message.
                    errorText = ThemeManager.Instance.LookupText("UserControl.AdvancedNumeric.IncorrectValue");
                    CorrectValue = false;
                }
                finally
                {
                    ForbideValidationText = forbid;
                }
            }
            else
            {
                // Empty text and non-numeric text get different messages.
                if (this.Text.Length == 0)
                    errorText = ThemeManager.Instance.LookupText("UserControl.AdvancedNumeric.ValueIsEmpty");
                else
                    errorText = ThemeManager.Instance.LookupText("UserControl.AdvancedNumeric.ValueNotNumber");

                CorrectValue = false;
            }
        }
        protected override void UpdateEditText()
        {
            // The same two skip conditions as ValidateEditText.
            if (TradingNumeric && ForbideValidationText) return;
            if (focusIn && scipValidation) return;

            base.UpdateEditText();
            // Text equal to the shown one raises no TextChanged to clear the flag (Mono's text setter
            // leaves it), so the next typed character would not count as the user's edit.
            ChangingText = false;
        }

        public bool CorrectValue
        {
            // A custom error always reads as invalid, whatever the raw flag says.
            get => string.IsNullOrEmpty(CustomErrorText) && correctValue;
            set
            {
                // Every assignment re-runs the tooltip and raises both events, even when the value
                // is unchanged.
                correctValue = value; 
                CorrectValueChanged();
            }
        }

       

        private void CorrectValueChanged()
        {
          
            // Tests the raw flag. The header falls back to the theme's error title, and the body
            // prefers the custom text.
            if (!correctValue && HasErrorTooltip)
            {
                InfoPopupForm.ShowInfo(this, string.IsNullOrEmpty(this.CustomErrorHeaderText) ? ThemeManager.Instance.LookupText("advancedNumeric.CustomError.Error") : CustomErrorHeaderText, !string.IsNullOrEmpty(CustomErrorText)? CustomErrorText : errorText, ArrowStyle.None, true, null, null, null, null, null, false);
            }
            else
            {
                // The tip is hidden only when no custom error is set.
                if(string.IsNullOrEmpty(CustomErrorText)) 
                    InfoPopupForm.HideInfo(this);
            }
            UpdateColor();
            this.Invalidate();
            CorrectValueStateChanged?.Invoke(this, EventArgs.Empty);
            StateChanged?.Invoke(this, EventArgs.Empty);
        }
        public event EventHandler CorrectValueStateChanged;

        /// <summary>Whether an invalid value shows the error tip.</summary>
        public bool HasErrorTooltip { get; set; } = true;

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Returning true consumes every command key while a mouse repeat is active.
            if (timerMode == TimerMode.MouseTimer) return true;

            // Only the first press of an arrow is handled here; repeats of the held key pass on to
            // base.
            if (currentKey == Keys.None)
            {
                if (keyData == Keys.Up)
                {
                    UpButton();

                    currentKey = Keys.Up;
                    timerInc = TIMER_DELAY;
                    ChangePressedTimer(TimerMode.KeyboardTimer);
                    return true;
                }
                if (keyData == Keys.Down)
                {
                    DownButton();
                    currentKey = Keys.Down;
                    timerInc = TIMER_DELAY;
                    ChangePressedTimer(TimerMode.KeyboardTimer);
                    return true;
                }
            }

            // Only the message's WParam is changed, so the keypad decimal key types the comma the
            // culture expects.
            if (replacePointToComma && keyData == Keys.Decimal) msg.WParam = (IntPtr)Keys.Oemcomma;

            return base.ProcessCmdKey(ref msg, keyData);
        }

        public static bool SetNumericValue(NumericUpDown numeric, double value)
        {
            // NaN leaves the control unchanged and still reports true.
            if (double.IsNaN(value))
                return true;
            return SetNumericValue(numeric, (decimal)value);
        }

        /// <summary>
        /// This returns true when the value had to be clamped to Minimum or Maximum, and false when
        /// it was set as given.
        /// </summary>
        /// <summary>
        /// A whole number (a setting stored as int or long): the same as the decimal overload. Without
        /// these an int argument is ambiguous between the double and decimal overloads.
        /// </summary>
        public static bool SetNumericValue(NumericUpDown numeric, int value)
        {
            // The int is widened to decimal and handled by the decimal overload.
            return SetNumericValue(numeric, (decimal)value);
        }

        public static bool SetNumericValue(NumericUpDown numeric, long value)
        {
            return SetNumericValue(numeric, (decimal)value);
        }

        /// <summary>
        /// Clamps to the control's limits before assigning. Example: Maximum 100 and value 150 set
        /// 100 and return true.
        /// </summary>
        public static bool SetNumericValue(NumericUpDown numeric, decimal value)
        {
            if (value > numeric.Maximum)
            {
                numeric.Value = numeric.Maximum;
                return true;
            }
                
            if (value < numeric.Minimum)
            {
                numeric.Value = numeric.Minimum;
                return true;
            }

            numeric.Value = value;
            return false;
        }

        public event EventHandler StateChanged;

        /// <summary>
        /// The image is recomputed from the current state on every call.
        /// </summary>
        public Image GetCurrentImage()
        {
            SetCurrentImage();
            return curImage;
        }

        /// <summary>
        /// Clicking the associated label focuses the control and selects the whole text.
        /// </summary>
        public void OnLabelClick()
        {
            Focus();
            upDownEdit.SelectAll();
        }

        /// <summary>
        /// Example: Height 24 and FontHeight 15 give 4, by integer division.
        /// </summary>
        public int TopTextOffset => (Height - FontHeight )/2;

    }
}
