/*
 * A UserControl that wraps a borderless WatermarkTextBox and paints its own background, border,
 * state message and optional toggle button around it. Focus and mouse events from the inner box
 * set mouseIn and focusIn, call UpdateColor to recolour the inner box, and Refresh so OnPaint can
 * choose brush and pen from those flags plus State. StateChanged is raised so listeners can read
 * GetCurrentImage. SetTextBoxState shows a message and can hide the inner box; ResetState,
 * triggered by typing or clicks while AUTO_RESET_STATE is set, restores Default. In multiline mode
 * a TextBoxScrollBar inside a panel is kept in step with the inner box's native scroll information
 * in both directions.
 */
using com.TalnoNor.Trading.controls.AdvancedStyle;
using System;
using Interop;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AdvancedControls;
using App.Runtime;
using App.Shared;
using Drawing;

namespace com.TalnoNor.Trading.controls.AdvancedStyle
{
    [ComponentName("AdvancedTextBox")]
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class AdvancedTextBox : UserControl, IThemeListener, ILabeledButton, IStateImageProvider, IIdentifiedItem
    {
        /// <summary>
        /// Inner edit box: after normal painting it draws Placeholder over an empty, unfocused box,
        /// and it can strip spaces from pasted text.
        /// </summary>
        protected class WatermarkTextBox : TextBox
        {
            public string Placeholder = "";

            public System.Drawing.Color PlaceholderColor;
            public const int WmPaint = 0xF;

            /// <summary>
            /// Pasted text loses its spaces, e.g. a copied code "123 456" arrives as "123456".
            /// </summary>
            public bool RemoveSpacesWhenPasting;

            public WatermarkTextBox()
            {
            }

            protected override void WndProc(ref Message m)
            {
                try
                {
                    // 0x302 is WM_PASTE. When stripping is on and the clipboard holds text, the
                    // text without spaces replaces the selection and base is skipped, so the
                    // default paste never runs. Without clipboard text the message falls through
                    // to normal handling.
                    if (m.Msg == 0x302 && RemoveSpacesWhenPasting && Clipboard.ContainsText()) //WM_PASTE
                    {
                        SelectedText = Clipboard.GetText().Replace(" ", "");
                        return;
                    }
                    if (m.Msg == WmPaint)
                    {
                        // The default paint runs before the placeholder is drawn, so the hint sits
                        // on top of the box's own painting instead of being painted over.
                        base.Invalidate();
                        base.WndProc(ref m);
                        // The hint appears only while the box lacks focus and Text is null or
                        // empty, so it disappears as soon as the user focuses an empty box.
                        if (!base.ContainsFocus && string.IsNullOrEmpty(this.Text))
                        {
                            using (Graphics g = this.CreateGraphics())
                            using (System.Drawing.StringFormat sf = new System.Drawing.StringFormat())
                            using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(PlaceholderColor))
                            {
                                sf.Alignment = System.Drawing.StringAlignment.Near;
                                g.DrawString(Placeholder, this.Font, brush, this.ClientRectangle, sf);
                            }
                        }
                    }
                    else
                    {
                        base.WndProc(ref m);
                    }
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }
        /// <summary>
        /// The real editor; Text, selection, casing, password and autocomplete members all pass
        /// through to it.
        /// </summary>
        protected WatermarkTextBox textBox;

        /// <summary>
        /// Message painted in place of the text while State is not Default; ResetState sets it back
        /// to null.
        /// </summary>
        public String ErrorStateLabel;
        /// <summary>
        /// Tooltip text saved by SetTextBoxState before its message replaces the tooltip;
        /// ResetState shows it again.
        /// </summary>
        protected String Cached_ToolTipText;

        protected System.Drawing.Pen BorderPen;
        protected System.Drawing.Pen BorderHoverPen;
        protected System.Drawing.Pen BorderActivePen;
        protected System.Drawing.Pen BorderDisabledPen;
        protected System.Drawing.Pen BorderErrorPen;
        protected System.Drawing.Pen BorderOkPen;

        protected Brush defaultBackgroundBrush;
        protected Brush disabledBackgroundBrush;
        protected Brush activeBackgroundBrush;
        protected Brush hoverBackgroundBrush;

        /// <summary>
        /// When not Empty, UpdateColor uses this foreground in every state instead of the theme
        /// colour.
        /// </summary>
        public System.Drawing.Color CustomForegroundColor = System.Drawing.Color.Empty;

        /// <summary>
        /// When true, UpdateColor returns at once and leaves the inner box's colours and visibility
        /// untouched, and SetCurrentImage skips the hover image.
        /// </summary>
        public bool disbaleHover = false;
        protected bool mouseIn;
        protected bool focusIn;

        /// <summary>
        /// When true, a text change or a mouse down on either control calls ResetState; each
        /// SetTextBoxState call with a non-Default state overwrites it.
        /// </summary>
        protected bool AUTO_RESET_STATE = true;
        /// <summary>
        /// Shared by every instance; ThemeChangedStatic reloads them from the active theme.
        /// </summary>
        public static Image normalStateImage;
        public static Image hoverStateImage;
        public static Image editingStateImage;
        public static Image disabledStateImage;
        public static Image OKStateImage;

        public static Image error_editingStateImage;
        public static Image error_hoverStateImage;
        public static Image error_normalStateImage;
        public static Image errorStateImage;

        /// <summary>
        /// In single-line mode OnResize forces Height back to this value.
        /// </summary>
        public const int TEXTBOX_HEIGHT = 25;
        public const int TEXTBOX_BORDER_WIDTH = 1;

        /// <summary>
        /// Scroll request code placed in the low word of the WM_VSCROLL wParam sent by
        /// verticalScrollBar_Scroll.
        /// </summary>
        private const int SB_THUMBTRACK = 5;

        /// <summary>
        /// Set on every paint by SetCurrentImage and returned by GetCurrentImage.
        /// </summary>
        private System.Drawing.Image curImage;
        public String Guid { get; }
        public bool HideFocuseBorder;
        /// <summary>
        /// Passing Default only refreshes and does not clear an existing state; use ResetState for
        /// that. Any other state stores the auto-reset flag and the message, saves the current
        /// tooltip, and, when the message is non-empty, hides the inner box so OnPaint's label can
        /// be seen and shows the message as the tooltip.
        /// </summary>
        public void SetTextBoxState(AdvancedTextBoxState state, String DisplayMessage, bool AUTO_RESET_STATE = true)
        {
            if (state != AdvancedTextBoxState.Default)
            {
                this.AUTO_RESET_STATE = AUTO_RESET_STATE;
                ErrorStateLabel = DisplayMessage;
                // Read before ShowTip below, because ShowTip replaces the tooltip that ResetState
                // later restores.
                Cached_ToolTipText = ToolTipForm.Instance.GetTipText(this);
                if (!String.IsNullOrEmpty(ErrorStateLabel))
                {
                    textBox.Visible = false;
                    ToolTipForm.Instance.ShowTip(this, DisplayMessage, false, false);
                }
                State = state;
            }
            this.Refresh();
        }

        /// <summary>
        /// OnResize sets the inner box's bounds again, so this size holds only until the next
        /// resize.
        /// </summary>
        public void SetTextBoxSize(Size size)
        {
            this.textBox.Size = size;
        }

        /// <summary>
        /// Changed only by SetTextBoxState and ResetState.
        /// </summary>
        public AdvancedTextBoxState State{ get; private set; }


        public AdvancedTextBox ()
            : base()
        {

            Guid = SessionIdProvider.CreateSessionGuid();

            textBox = new WatermarkTextBox();
            textBox.Name = "DefaultTextBox";
            textBox.BorderStyle = BorderStyle.None;

            // Multiline is turned on briefly so the 18-pixel height can be set, since a
            // single-line TextBox sizes its own height from its font. The MinimumSize stays in
            // force after the switch back.
            textBox.Multiline = true;
            textBox.MinimumSize = new Size(0, 18);
            textBox.Size = new System.Drawing.Size(textBox.Size.Width, 18);

            textBox.Multiline = false;

            textBox.MouseEnter += new EventHandler(this.textBox_MouseEnter);
            textBox.MouseLeave += new EventHandler(this.textBox_MouseLeave);
            textBox.GotFocus += new EventHandler(this.textBox_GotFocus);
            textBox.MouseWheel += new MouseEventHandler(this.textBox_MouseWheel);
            textBox.LostFocus += new EventHandler(this.textBox_LostFocus);
            textBox.TextChanged += new EventHandler(this.textBox_TextChanged);
            // The native vertical scroll information that AnalyzeScrollBar and
            // verticalScrollBar_Scroll read comes from the inner box; the public ScrollBars setter
            // of this control ignores its value.
            textBox.ScrollBars = ScrollBars.Vertical;

            textBox.KeyDown += new KeyEventHandler(textBox_KeyDown);
            textBox.KeyPress += new KeyPressEventHandler(textBox_KeyPress);
            textBox.KeyUp += new KeyEventHandler(textBox_KeyUp);
            textBox.MouseDown += new MouseEventHandler(textBox_MouseDown);

            Controls.Add(textBox);

            this.Font = textBox.Font = ThemeManager.Instance.ThemeState.Font12Bold;
            State = AdvancedTextBoxState.Default;

            this.DoubleBuffered = true;

            this.SetStyle(ControlStyles.ResizeRedraw, true);

            // The overridden BackColor setter ignores values, so transparency is set on base
            // directly; visible colours come from theme brushes in OnPaint.
            base.BackColor = Color.Transparent;
            // Setting Height raises OnResize, which lays out the inner box.
            Height = TEXTBOX_HEIGHT;

            // Runs last because it calls UpdateColor, which needs textBox to exist.
            ThemeChanged();
        }

        /// <summary>
        /// Counts focus on the inner box too, so callers see the control as focused while the user
        /// is typing.
        /// </summary>
        public override bool Focused
        {
            get
            {
                return base.Focused || textBox.Focused;
            }
        }

        /// <summary>
        /// Instance half of a theme switch: recolours the inner box and takes new pens and brushes
        /// for OnPaint. The static images are reloaded separately by ThemeChangedStatic.
        /// </summary>
        public virtual void ThemeChanged()
        {
            UpdateColor();

            textBox.PlaceholderColor = ThemeManager.Instance.ActiveTheme.Colors.TextBox_Foreground_WaterMark_Color;
            BorderPen = ThemeManager.Instance.ActiveTheme.Brushes.InputBorderPen;
            BorderHoverPen = ThemeManager.Instance.ActiveTheme.Brushes.InputBorderHoverPen;
            BorderActivePen = ThemeManager.Instance.ActiveTheme.Brushes.InputBorderActivePen;
            BorderDisabledPen = ThemeManager.Instance.ActiveTheme.Brushes.InputBorderDisabledPen;
            BorderErrorPen = ThemeManager.Instance.ActiveTheme.Brushes.InputBorderErrorPen;
            BorderOkPen = ThemeManager.Instance.ActiveTheme.Brushes.InputBorderOkPen;

            defaultBackgroundBrush = ThemeManager.Instance.ActiveTheme.Brushes.TextBoxBackgroundBrush;
            hoverBackgroundBrush = ThemeManager.Instance.ActiveTheme.Brushes.TextBoxBackgroundHoverBrush;
            activeBackgroundBrush = ThemeManager.Instance.ActiveTheme.Brushes.TextBoxBackgroundActiveBrush;
            disabledBackgroundBrush = ThemeManager.Instance.ActiveTheme.Brushes.TextBoxBackgroundDisabledBrush;

            if (verticalScrollBar != null)
                verticalScrollBar.Refresh();
        }

        /// <summary>
        /// A positive Delta scrolls up by one step of the custom bar. The Multiline setter is the
        /// only place that turns Multiline on, and it creates verticalScrollBar at the same time.
        /// </summary>
        private void textBox_MouseWheel(object sender, MouseEventArgs e)
        {
            if (this.Multiline)
            {
                if (e.Delta > 0)
                    verticalScrollBar.ScrollUp();
                else
                    verticalScrollBar.ScrollDown();
            }
        }

        /// <summary>
        /// Set when Ctrl+Backspace is handled in KeyDown, so the character that the following
        /// KeyPress would insert is swallowed.
        /// </summary>
        private bool ignoreKeyPress = false;
        /// <summary>
        /// Keys handled in the first four branches are not forwarded: only the final else raises
        /// this control's KeyDown, while KeyUp is always forwarded.
        /// </summary>
        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            ignoreKeyPress = false;
            // Modifiers must be exactly Control, so Ctrl+Shift+A does not match. Empty text is
            // left unselected.
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.A) // Control + A
            {
                if (textBox.Text.Length > 0)
                    textBox.SelectAll();
            }
            else if (e.Modifiers == Keys.Shift && (e.KeyCode == Keys.End || e.KeyCode == Keys.Home) && textBox.Text.Length == 0)
            {
                // Shift+Home or Shift+End on empty text is marked handled and goes no further.
                e.Handled = true;
            }
            else
                if (e.Control && e.KeyCode == Keys.Back) // Control + BackSpace
            {
                // e.Control is true for any combination that includes Ctrl. Ctrl+Shift+Left
                // selects the previous word and Backspace deletes it; nothing is sent when the
                // caret is already at position 0.
                ignoreKeyPress = true;
                if (this.SelectionStart > 0)
                    SendKeys.SendWait("^+{LEFT}{BACKSPACE}");
            }
            else
                if (this.Multiline && (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down))
                AnalyzeScrollBar();
            else
                    this.OnKeyDown(e);
        }

        void textBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (ignoreKeyPress)
                e.Handled = true;
        }

        private void textBox_KeyUp(object sender, KeyEventArgs e)
        {
            this.OnKeyUp(e);
        }

        /// <summary>
        /// The state is reset before OnTextChanged, so TextChanged listeners already see Default.
        /// The scroll bar is resynced because the text height may have changed.
        /// </summary>
        private void textBox_TextChanged(object sender, EventArgs e)
        {
            if (AUTO_RESET_STATE)
                ResetState();

            if (this.Multiline)
                AnalyzeScrollBar();

            this.OnTextChanged(e);
        }

        /// <summary>
        /// The setter ignores every value, so BackColor stays as set in the constructor.
        /// </summary>
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set { }
        }

        /// <summary>
        /// Clears focusIn, repaints, recolours and raises StateChanged with null args, then calls
        /// the OnLostFocus override.
        /// </summary>
        private void textBox_LostFocus(object sender, EventArgs e)
        {
            focusIn = false;
            this.Refresh();
            UpdateColor();

            if(this.StateChanged != null)
                this.StateChanged(this, null);

            OnLostFocus(e);
        }

        /// <summary>
        /// Covers clicks on the padding around the inner box; clicks inside the box arrive through
        /// textBox_MouseDown.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (AUTO_RESET_STATE)
                ResetState();
        }

        /// <summary>
        /// Optional toggle button painted by OnPaint. Its bounds are in this control's coordinates,
        /// and OnResize narrows the inner box by its width minus 2.
        /// </summary>
        public ToggleButton AdditionalAction;
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            // Only clicks inside the button's bounds call ToggleHover(null) and trigger a repaint.
            if (AdditionalAction != null && AdditionalAction.bounds.Contains(e.X, e.Y))
            {
                AdditionalAction.ToggleHover(null);
                this.Refresh();
            }
        }

        /// <summary>
        /// While a button exists every move repaints. Entering its bounds sets the tooltip's alt
        /// caption to its label when TrySetChecked returns true; leaving clears the caption when
        /// TrySetUnchecked returns true.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (AdditionalAction != null)
            {
                if (AdditionalAction.bounds.Contains(e.X, e.Y))
                {
                    if (AdditionalAction.TrySetChecked())
                        ToolTipForm.Instance.SetAltCaption(this, AdditionalAction.label);
                }
                else
                {
                    if (AdditionalAction.TrySetUnchecked())
                        ToolTipForm.Instance.SetAltCaption(this, null);
                }
                this.Refresh();
            }
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            if (AdditionalAction != null)
            {
                if (AdditionalAction.TrySetUnchecked())
                    ToolTipForm.Instance.SetAltCaption(this, null);
                this.Refresh();
            }
            base.OnMouseLeave(e);
        }

        void textBox_MouseDown(object sender, MouseEventArgs e)
        {
            if (AUTO_RESET_STATE)
                ResetState();
        }

        /// <summary>
        /// Only a non-Default state is undone: the label is cleared, the inner box shown, the saved
        /// tooltip restored and focus moved into the inner box. So a reset caused by typing or a
        /// click also focuses the box. The control is refreshed in every case.
        /// </summary>
        public virtual void ResetState()
        {
            if (State != AdvancedTextBoxState.Default)
            {
                ErrorStateLabel = null;
                textBox.Visible = true;


                ToolTipForm.Instance.ShowTip(this, Cached_ToolTipText, false, false);

                State = AdvancedTextBoxState.Default;
                this.Refresh();
                textBox.Focus();
            }
            this.Refresh();
        }

        /// <summary>
        /// After the shared focus handling, calls OnGotFocus and then raises this class's own
        /// GotFocus event, passing the inner box as sender.
        /// </summary>
        private void textBox_GotFocus(object sender, EventArgs e)
        {
            focusIn = true;
            this.Refresh();
            UpdateColor();

            if (this.StateChanged != null)
                this.StateChanged(this, null);

            this.OnGotFocus(e);
            if (GotFocus != null)
                GotFocus(sender, e);
        }

        /// <summary>
        /// Declared in this class with the same name as Control.GotFocus, so handlers added through
        /// an AdvancedTextBox reference are raised from textBox_GotFocus.
        /// </summary>
        public event EventHandler GotFocus;

        private void textBox_MouseLeave(object sender, EventArgs e)
        {
            mouseIn = false;
            this.Refresh();
            UpdateColor();

            if (this.StateChanged != null)
                this.StateChanged(this, null);
        }

        /// <summary>
        /// Entering the inner box also unchecks AdditionalAction, since the outer control's move
        /// handler, which tracks the button, no longer receives the pointer.
        /// </summary>
        private void textBox_MouseEnter(object sender, EventArgs e)
        {
            mouseIn = true;
            if (AdditionalAction != null)
                AdditionalAction.TrySetUnchecked();
            this.Refresh();
            UpdateColor();
            if (this.StateChanged != null)
                this.StateChanged(this, null);
        }

        /// <summary>
        /// Runs once for the type: registers ThemeChangedStatic with the theme manager, then loads
        /// the images right away so they exist before any instance paints.
        /// </summary>
        static AdvancedTextBox()
        {
            ThemeManager.Instance.AddThemeHandler(new RefreshCallback(ThemeChangedStatic));
            ThemeChangedStatic();
        }

        /// <summary>
        /// errorStateImage is not loaded separately; it refers to the same image as
        /// error_normalStateImage.
        /// </summary>
        public static void ThemeChangedStatic()
        {
            normalStateImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.textfield.textfield_default.png", false);
            hoverStateImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.textfield.textfield_hover.png", false);
            editingStateImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.textfield.textfield_active.png", false);
            disabledStateImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.textfield.textfield_disable.png", false);
            OKStateImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.textfield.ok_frame.png", false);

            error_editingStateImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.textfield.errorAct_frame.png", false);
            error_hoverStateImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.textfield.errorHover_frame.png", false);
            error_normalStateImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.textfield.error_frame.png", false);
            errorStateImage = error_normalStateImage;
        }

        /// <summary>
        /// Raises StateChanged before recolouring so listeners can refresh their images from the
        /// new Enabled value.
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            if (this.StateChanged != null)
                this.StateChanged(this, null);
            UpdateColor();
            this.Refresh();
        }

        /// <summary>
        /// Priority is disabled, then focused (unless HideFocuseBorder), then hovered, then
        /// default. For example, an enabled box that is focused, with HideFocuseBorder set and the
        /// pointer over it, gets hover colours. When disabled the inner box is hidden and OnPaint
        /// draws the text instead.
        /// </summary>
        protected virtual void UpdateColor()
        {
            if (disbaleHover == true)
            {
                return;
            }


            Boolean textVisible = true;
            Color backColor = ThemeManager.Instance.ActiveTheme.Colors.TextBox_BackGround_Color;
            Color foreColor = ThemeManager.Instance.ActiveTheme.Colors.TextBox_ForeGround_Color;

            if (!Enabled)
            {
                backColor = ThemeManager.Instance.ActiveTheme.Colors.TextBox_BackGround_Disabled_Color;
                foreColor = ThemeManager.Instance.ActiveTheme.Colors.TextBox_ForeGround_Disabled_Color;
                textVisible = false;
            }
            else
                if (focusIn && !HideFocuseBorder)
            {
                backColor = ThemeManager.Instance.ActiveTheme.Colors.TextBox_BackGround_Active_Color;
                foreColor = ThemeManager.Instance.ActiveTheme.Colors.TextBox_ForeGround_Active_Color;
            }
            else
                    if (mouseIn)
            {
                backColor = ThemeManager.Instance.ActiveTheme.Colors.TextBox_BackGround_Hover_Color;
                foreColor = ThemeManager.Instance.ActiveTheme.Colors.TextBox_ForeGround_Hover_Color;
            }


            textBox.BackColor = backColor;
            textBox.ForeColor = CustomForegroundColor.IsEmpty ? foreColor : CustomForegroundColor;
            // When enabled this sets the inner box visible again, which undoes SetTextBoxState's
            // hiding on the next focus or hover change.
            textBox.Visible = textVisible;

            if (panelForFerticalScrollBar != null)
                panelForFerticalScrollBar.BackColor = backColor;
        }

        /// <summary>
        /// Pixels added to the vertical text position: 2 when AppFonts.UseTahoma is set, otherwise
        /// 0.
        /// </summary>
        public static int TopOffset
        {
            get
            {
                return AppFonts.UseTahoma ? 2 : 0;
            }
        }

        /// <summary>
        /// Single-line example: Width 200, inner Height 18, no button and TopOffset 0 give bounds x
        /// 8, y (25-18)/2 = 3, width 200-4-8 = 188, height 18. A button 20 wide subtracts 18 more,
        /// leaving 170. In multiline mode the box fills Width-9 by Height-4 from (8, 2).
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            bool multiline = Multiline;
            if (this.textBox != null)
            {
                var additionalOffset = AdditionalAction == null ? 0 : AdditionalAction.bounds.Width - 2;

                if (multiline)
                {
                    this.textBox.Bounds = new Rectangle(8, 2
                        , this.Width - 1 - 8 - additionalOffset, this.Height - 4);
                }
                else
                {
                    this.textBox.Bounds = new Rectangle(8, (this.Height - textBox.Height) / 2 + TopOffset
                        , this.Width - 4 - 8 - additionalOffset, 18);

                    // Setting Height raises OnResize again, and that nested call passes this check
                    // with the corrected height.
                    if (this.Height != TEXTBOX_HEIGHT)
                        this.Height = TEXTBOX_HEIGHT;
                }
                // Keeps the button level with the text row.
                if (AdditionalAction != null)
                    AdditionalAction.bounds.Y = textBox.Bounds.Y;
            }

            // With a system scroll bar width of 17 the panel sits at x Width-18, 17 wide and
            // Height-3 tall, and the 6-pixel bar inside it starts at x 17/2+2 = 10.
            if (multiline && verticalScrollBar != null)
            {
                int width = SystemInformation.VerticalScrollBarWidth;
                panelForFerticalScrollBar.Bounds = new System.Drawing.Rectangle(this.Width - (width + 1), 1, width, this.Height - 3);
                verticalScrollBar.Bounds = new System.Drawing.Rectangle(width / 2 + 2, 0, 6, this.Height - 3);

                AnalyzeScrollBar();
            }
        }
        /// <summary>
        /// Unlike UpdateColor, focus here ignores HideFocuseBorder. Error and OK states replace
        /// only the pen, not the background brush.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Runs on every paint so curImage matches the state being drawn.
            SetCurrentImage();
            System.Drawing.Brush backBrush = this.defaultBackgroundBrush;
            System.Drawing.Pen borderPen = this.BorderPen;

            if (!Enabled)
            {
                backBrush = this.disabledBackgroundBrush;
                borderPen = this.BorderDisabledPen;
            }
            else
                if (focusIn)
            {
                backBrush = this.activeBackgroundBrush;
                borderPen = this.BorderActivePen;
            }
            else
                    if (mouseIn)
            {
                backBrush = this.hoverBackgroundBrush;
                borderPen = this.BorderHoverPen;
            }

            if (this.State == AdvancedTextBoxState.Error)
                borderPen = this.BorderErrorPen;
            else
                        if (this.State == AdvancedTextBoxState.OK)
                borderPen = this.BorderOkPen;

            if (backBrush != null)
                e.Graphics.FillRectangle(backBrush, ClientRectangle);

            // The rectangle is shrunk by the pen width so the right and bottom edges fall inside
            // the client area: a 200x25 control with a 1-pixel pen gets a 199x24 rectangle.
            if (borderPen != null)
                e.Graphics.DrawRectangle(borderPen, new Rectangle(this.ClientRectangle.X, this.ClientRectangle.Y, this.ClientRectangle.Width - (int)borderPen.Width, this.ClientRectangle.Height - (int)borderPen.Width));

            // The message is drawn with brush ejl for Error and ejj for any other non-Default
            // state.
            if (State != AdvancedTextBoxState.Default && !String.IsNullOrEmpty(ErrorStateLabel))
            {
                e.Graphics.DrawString(ErrorStateLabel, textBox.Font, State == AdvancedTextBoxState.Error ? ThemeManager.Instance.ActiveTheme.Brushes.ejl : ThemeManager.Instance.ActiveTheme.Brushes.ejj, 2, (this.Height - textBox.Height) / 2f);
            }
            else
            if (!Enabled)
            {
                // A disabled control hides the inner box, so the text is drawn here and masked:
                // "abc" with PasswordChar '*' becomes "***"; Char.MinValue means no mask.
                String txtValue = textBox.Text;
                if (textBox.PasswordChar != Char.MinValue)
                    txtValue = new string(textBox.PasswordChar, txtValue.Length);
                TextRenderer.DrawText(e.Graphics, txtValue, textBox.Font, new Point(5, (this.Height - textBox.Height) / 2 + TopOffset),
                    ThemeManager.Instance.ActiveTheme.Colors.TextBox_ForeGround_Disabled_Color);
            }

            if (AdditionalAction != null)
                AdditionalAction.Draw(e.Graphics);
        }

        /// <summary>
        /// Moves focus into the inner box whenever this control is entered.
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            textBox.Focus();
        }

        public void Select(int start, int length)
        {
            textBox.Select(start, length);
        }

        /// <summary>
        /// Base LostFocus is raised only when focus did not move into the inner box; StateChanged
        /// is raised either way.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            if (!textBox.Focused)
                base.OnLostFocus(e);

            if (this.StateChanged != null)
                this.StateChanged(this, null);
        }

        public override string Text
        {
            get
            {
                // Mono's Control constructor reads Text before the inner box exists.
                if (textBox == null)
                {
                    return base.Text;
                }
                return textBox.Text;
            }
            set
            {
                textBox.Text = value;
            }
        }

        public int TextLength
        {
            get
            {
                return textBox.TextLength;
            }
        }

        public bool ReadOnly
        {
            get
            {
                return textBox.ReadOnly;
            }
            set
            {
                textBox.ReadOnly = value;
            }
        }

        public void SelectAll()
        {
            textBox.SelectAll();
        }

        public int SelectionStart
        {
            get
            {
                return textBox.SelectionStart;
            }
            set
            {
                textBox.SelectionStart = value;
            }
        }

        /// <summary>
        /// The setter ignores values; the inner box keeps the vertical scroll setting from the
        /// constructor.
        /// </summary>
        public System.Windows.Forms.ScrollBars ScrollBars
        {
            set
            {
                // do nothing
            }
            get
            {
                return textBox.ScrollBars;
            }
        }

        public System.Windows.Forms.AutoCompleteSource AutoCompleteSource
        {
            get
            {
                return textBox.AutoCompleteSource;
            }
            set
            {
                textBox.AutoCompleteSource = value;
            }
        }

        public System.Windows.Forms.AutoCompleteMode AutoCompleteMode
        {
            get
            {
                return textBox.AutoCompleteMode;
            }
            set
            {
                textBox.AutoCompleteMode = value;
            }
        }

        public AutoCompleteStringCollection AutoCompleteCustomSource
        {
            get
            {
                return textBox.AutoCompleteCustomSource;
            }
            set
            {
                textBox.AutoCompleteCustomSource = value;
            }
        }

        public int SelectionLength
        {
            get
            {
                return textBox.SelectionLength;
            }
            set
            {
                textBox.SelectionLength = value;
            }
        }
        protected TextBoxScrollBar verticalScrollBar;
        protected System.Windows.Forms.Panel panelForFerticalScrollBar;
        /// <summary>
        /// The inner box changes first, so the OnResize call below lays out the multiline bounds.
        /// The first switch to true builds the panel and bar, lays them out, brings the panel above
        /// the inner box, syncs and recolours. Later true values reuse them, and false removes and
        /// disposes both.
        /// </summary>
        public bool Multiline
        {
            get
            {
                return textBox.Multiline;
            }
            set
            {
                textBox.Multiline = value;

                if (value)
                {
                    if (verticalScrollBar == null)
                    {
                        panelForFerticalScrollBar = new Panel();
                        Controls.Add(panelForFerticalScrollBar);

                        verticalScrollBar = new TextBoxScrollBar();
                        verticalScrollBar.Scroll += new ScrollEventHandler(verticalScrollBar_Scroll);
                        panelForFerticalScrollBar.Controls.Add(verticalScrollBar);

                        verticalScrollBar.Visible = !forceHideScrollbar;
                        verticalScrollBar.SubscribeForParentContainerMouseEvents(new Control[] { this });


                        this.OnResize(EventArgs.Empty);
                        panelForFerticalScrollBar.BringToFront();

                        AnalyzeScrollBar();

                        UpdateColor();
                    }
                }
                else if (verticalScrollBar != null)
                {
                    Controls.Remove(panelForFerticalScrollBar);
                    verticalScrollBar.Scroll -= new ScrollEventHandler(verticalScrollBar_Scroll);
                    verticalScrollBar.Dispose();
                    verticalScrollBar = null;
                    panelForFerticalScrollBar.Dispose();
                    panelForFerticalScrollBar = null;
                }
            }
        }

        private bool forceHideScrollbar = false;
        /// <summary>
        /// AnalyzeScrollBar also applies this flag each time it sets visibility.
        /// </summary>
        public bool ForceHideScrollbar
        {
            get
            {
                return forceHideScrollbar;
            }
            set
            {
                forceHideScrollbar = value;
                if (verticalScrollBar != null)
                    verticalScrollBar.Visible = !forceHideScrollbar;
            }
        }

        public bool WordWrap
        {
            get
            {
                return textBox.WordWrap;
            }
            set
            {
                textBox.WordWrap = value;
            }
        }

        public char PasswordChar
        {
            get
            {
                return textBox.PasswordChar;
            }
            set
            {
                textBox.PasswordChar = value;
            }
        }

        public int MaxLength
        {
            get
            {
                return textBox.MaxLength;
            }
            set
            {
                textBox.MaxLength = value;
            }
        }

        public bool RemoveSpacesWhenPasting
        {
            get { return textBox.RemoveSpacesWhenPasting; }
            set { textBox.RemoveSpacesWhenPasting = value; }
        }

        public string WatermarkText
        {
            get
            {
                return textBox.Placeholder;
            }
            set
            {
                textBox.Placeholder = value;
            }
        }

        /// <summary>
        /// The panel is only unreferenced here; it is still in Controls, and base.Dispose disposes
        /// child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (verticalScrollBar != null)
            {
                verticalScrollBar.Dispose();
                verticalScrollBar = null;
            }

            if (panelForFerticalScrollBar != null)
            {
                panelForFerticalScrollBar = null;
            }

            base.Dispose(disposing);
        }

        #region Scrolling
        /// <summary>
        /// Copies the custom bar's Value into the native scroll position, but only when the native
        /// range is not 0..0, meaning there is something to scroll. The WM_VSCROLL that follows
        /// makes the edit content move: position 3 gives wParam 5 + 0x30000 = 0x30005. Exceptions
        /// are swallowed.
        /// </summary>
        void verticalScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            try
            {
                if (this.Multiline)
                {
                    NativeMethods.ScrollInfo si;
                    si = new NativeMethods.ScrollInfo();
                    si.cbSize = Marshal.SizeOf(si);
                    si.fMask = 0x17; // SIF_RANGE | SIF_PAGE | SIF_POS | SIF_TRACKPOS
                    NativeMethods.GetScrollInfo(textBox.Handle, 1 /*SB_VERT*/, ref si);
                    si.nPos = verticalScrollBar.Value;

                    if (si.nMin != 0 || si.nMax != 0)
                    {
                        NativeMethods.SetScrollInfo(new HandleRef(textBox, textBox.Handle), 1 /*SB_VERT*/, ref si, true);

                        IntPtr wParam = new System.IntPtr(SB_THUMBTRACK + 0x10000 * si.nPos);
                        NativeMethods.SendMessage(textBox.Handle, 0x115 /*WM_VSCROLL*/, wParam, new System.IntPtr(0));
                    }
                }
            }
            catch
            {
                // the window handle may already be destroyed while scrolling; ignore
            }
        }

        /// <summary>
        /// Mirrors the native range into the custom bar: Maximum is nMax+1, SmallChange the page
        /// size, LargeChange 1 and Value the current position. The bar is shown unless it reports
        /// IsScrollDisabled or ForceHideScrollbar is set. Any exception is swallowed, leaving the
        /// bar as it was.
        /// </summary>
        void AnalyzeScrollBar()
        {
            try
            {
                NativeMethods.ScrollInfo si;
                si = new NativeMethods.ScrollInfo();
                si.cbSize = Marshal.SizeOf(si);
                si.fMask = 0x17; // SIF_RANGE | SIF_PAGE | SIF_POS | SIF_TRACKPOS
                NativeMethods.GetScrollInfo(textBox.Handle, 1 /*SB_VERT*/, ref si);

                verticalScrollBar.Minimum = 0;
                verticalScrollBar.Maximum = si.nMax + 1;
                verticalScrollBar.SmallChange = si.nPage;
                verticalScrollBar.LargeChange = 1;
                verticalScrollBar.Value = si.nPos;
                verticalScrollBar.Visible = !verticalScrollBar.IsScrollDisabled && !forceHideScrollbar;
            }
            catch { }
        }
        #endregion
        /// <summary>
        /// Priority: disabled, then Error (editing image when focused, otherwise hover or normal),
        /// then OK, then focused unless HideFocuseBorder, then hovered unless disbaleHover,
        /// otherwise normal.
        /// </summary>
        private Image SetCurrentImage()
        {
            curImage = normalStateImage;
            if (!this.Enabled)
                curImage = disabledStateImage;
            else
                if (this.State == AdvancedTextBoxState.Error)
            {
                if (!focusIn)
                    curImage = !mouseIn ? error_normalStateImage : error_hoverStateImage;
                else
                    curImage = error_editingStateImage;
            }
            else
                    if (this.State == AdvancedTextBoxState.OK)
                curImage = OKStateImage;
            else
                        if (focusIn && !HideFocuseBorder)
                curImage = editingStateImage;
            else
                            if (mouseIn && !disbaleHover)
                curImage = hoverStateImage;

            return curImage;
        }

        /// <summary>
        /// Raised with null EventArgs on focus, hover and Enabled changes so listeners can fetch
        /// GetCurrentImage again.
        /// </summary>
        public event EventHandler StateChanged;
        /// <summary>
        /// Returns the image chosen at the last paint, computing one only if the control has not
        /// painted yet.
        /// </summary>
        public System.Drawing.Image GetCurrentImage()
        {
            return (curImage != null) ? curImage : SetCurrentImage();
        }

        /// <summary>
        /// Focus reaches the inner box through OnEnter before all of its text is selected.
        /// </summary>
        public void OnLabelClick()
        {
            Focus();
            SelectAll();
        }

        /// <summary>
        /// Example: Height 25 and FontHeight 15 give (25-15)/2 = 5.
        /// </summary>
        public int TopTextOffset
        {
            get
            {
                return (Height - FontHeight) / 2;
            }
        }

        /// <summary>
        /// Hides Control.Name; setting it also renames the inner box, replacing "DefaultTextBox".
        /// </summary>
        public new string Name
        {
            set
            {
                base.Name = value;
                textBox.Name = value;
            }
            get
            {
                return base.Name;
            }
        }

        public CharacterCasing CharacterCasing
        {
            set
            {
                textBox.CharacterCasing = value;
            }
            get
            {
                return textBox.CharacterCasing;
            }
        }
    }
}
