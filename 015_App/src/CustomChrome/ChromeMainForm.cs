/*
 * Draws its own window frame on a borderless form and does moving and resizing itself. Mouse
 * presses on the form edges, or on registered header, footer, container, toolbar and caption
 * controls, set m_mouse_action. Mouse moves then pass that action to StartNcDrag, which sends
 * message 161 to the form's handle with the action code. WindowState changes are detected in
 * OnClientSizeChanged by comparing with m_window_state. That drives the border width, Padding, the
 * maximize button images and the remembered m_valid_state. Handlers attached by SetupDragHandlers
 * and AddCaptionControls are detached by RemoveDragHandlers and RemoveCaptionHandlers.
 */
using System;
using System.Collections.Generic;

using System.Drawing;
using System.Windows.Forms;
using AccountLookup;
using AppSettings;
using Localization;
using OrderEntry;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;

namespace CustomChrome
{
    /// <summary>
    /// Окно с кастомной рамкой
    /// </summary>
    [ControlName("AdvancedMainForm")]
    public partial class ChromeMainForm : BaseForm
    {
        public ChromeMainForm()
        {
		m_sys_menu = IntPtr.Zero;
		m_buttons = new List<Control>();
		FormBorderStyle = FormBorderStyle.None;
		this.DoubleBuffered = true;
		// The 10 px side padding matches the 10 px border that OnPaint draws in the normal state.
		this.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
		this.SetStyle(ControlStyles.ResizeRedraw, true);
		this.Font = AppContext2.ThemeManager.Current2().ThemePalette.Font_12px_regular;
		// m_footer_height sets where the dark inner border lines stop in OnPaint.
		m_footer_height = Utils.IsCompactTheme ? 20 : 34;
        }
        
        public System.Windows.Forms.Padding ContentPadding
        {
            get
            {
                return this.Padding;
            }
            set
            {
            }
        }


        protected override void OnPaintBackground(PaintEventArgs e)
        {
            
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics gr = e.Graphics;
            // The border is 3 px wide when maximized and 10 px otherwise. It uses the cached
            // m_window_state, which matches the Padding set in OnWindowStateChanged.
            int borderSize = m_window_state == FormWindowState.Maximized ? 3 : 10;
            gr.FillRectangle(AppContext2.ThemeManager.Current2().ThemePalette.AppWindow_BackgroundColorBrush, 0, 0, borderSize, Height);
            // The dark inner line runs from y = 52 down to Height minus the footer height.
            // Example: Height 600 with footer 34 gives a line from 52 to 566.
            gr.DrawLine(AppContext2.ThemeManager.Current2().ThemePalette.AppWindow_DarkBorderColorPen, borderSize - 1, 52, borderSize - 1, Height - m_footer_height);
            // Light lines trace the outer left, bottom, right and top edges, one pixel wide.
            gr.DrawLine(AppContext2.ThemeManager.Current2().ThemePalette.AppWindow_LightBorderColorPen, 0, 0, 0, Height - 1);
            gr.DrawLine(AppContext2.ThemeManager.Current2().ThemePalette.AppWindow_LightBorderColorPen, 0, Height - 1, borderSize, Height - 1);

            gr.FillRectangle(AppContext2.ThemeManager.Current2().ThemePalette.AppWindow_BackgroundColorBrush, Width - borderSize, 0, borderSize, Height);
            gr.DrawLine(AppContext2.ThemeManager.Current2().ThemePalette.AppWindow_DarkBorderColorPen, Width - borderSize, 52, Width - borderSize, Height - m_footer_height);
            gr.DrawLine(AppContext2.ThemeManager.Current2().ThemePalette.AppWindow_LightBorderColorPen, Width - 1, 0, Width - 1, Height - 1);
            gr.DrawLine(AppContext2.ThemeManager.Current2().ThemePalette.AppWindow_LightBorderColorPen, Width - borderSize, Height - 1, Width - 1, Height - 1);
            gr.DrawLine(AppContext2.ThemeManager.Current2().ThemePalette.AppWindow_LightBorderColorPen, 0, 0, Width - 1, 0);
        }

        protected void StartNcDrag(MouseEventArgs e, WinAPI.MouseAction code)
        {
            // Only the left button starts a drag. The action code goes in as wParam.
            if (e.Button == MouseButtons.Left)
            {
                WinAPI.SendMessage(this.Handle, 161, (IntPtr)(int)code, IntPtr.Zero);
            }
        }

        protected virtual WinAPI.MouseAction GetMouseAction(Point e)
        {
            // Edge resizing is offered only in the normal state. Maximized and minimized windows
            // always get None.
            if (WindowState != FormWindowState.Normal)
            {
                return WinAPI.MouseAction.None;
            }
            // Corners are tested before plain edges, so the first match wins. The sides are 10 px
            // bands, and the corners are the top 20 px and bottom 20 px of those bands. Example at
            // 800×600: (795, 590) gives ResizeBottomRight, (5, 300) gives ResizeLeft, and (400, 5)
            // gives None. The top edge is handled by the header control instead.
            if (e.X >= 0 && e.X < 10 && e.Y < 20)
            {
                return WinAPI.MouseAction.ResizeTopLeft;
            }
            if (e.X >= 0 && e.X < 10 && e.Y > Height - 20)
            {
                return WinAPI.MouseAction.ResizeBottomtLeft;
            }
            if (e.X >= 0 && e.X < 10)
            {
                return WinAPI.MouseAction.ResizeLeft;
            }
            if (e.X >= Width - 10 && e.Y < 20)
            {
                return WinAPI.MouseAction.ResizeTopRight;
            }
            if (e.X >= Width - 10 && e.Y > Height - 20)
            {
                return WinAPI.MouseAction.ResizeBottomRight;
            }
            if (e.X >= Width - 10)
            {
                return WinAPI.MouseAction.ResizeRight;
            }
            return WinAPI.MouseAction.None;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // The press only records the action and releases capture. The drag itself starts on
            // the next mouse move.
            m_mouse_action = GetMouseAction(e.Location);
            if (m_mouse_action != WinAPI.MouseAction.None)
            {
                this.Capture = false;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (m_mouse_action != WinAPI.MouseAction.None)
            {
                StartNcDrag(e, m_mouse_action);
            }
            // m_local_mouse_action caches the hover action, so the cursor is set only when the
            // zone changes.
            WinAPI.MouseAction actionTemp = GetMouseAction(e.Location);
            if (actionTemp != m_local_mouse_action)
            {
                this.Cursor = AdvancedForm.ProcessCursor(actionTemp);
                m_local_mouse_action = actionTemp;
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            this.Cursor = Cursors.Default;
            m_local_mouse_action = WinAPI.MouseAction.None;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            m_mouse_action = WinAPI.MouseAction.None;
            this.Cursor = Cursors.Default;
            m_local_mouse_action = WinAPI.MouseAction.None;
        }

        public void ToggleMaximize()
        {
            // Maximized becomes Normal, and so does Minimized.
            if (WindowState == FormWindowState.Normal)
            {
                WindowState = FormWindowState.Maximized;
                return;
            }
            WindowState = FormWindowState.Normal;
        }

        protected override void OnClientSizeChanged(EventArgs e)
        {
            // WindowState changes are detected here by comparing against m_window_state. The state
            // handler runs before base.OnClientSizeChanged.
            if (WindowState != m_window_state)
            {
                m_window_state = WindowState;
                this.OnWindowStateChanged(e);
            }
            base.OnClientSizeChanged(e);
        }

        protected virtual void OnWindowStateChanged(EventArgs e)
        {
            if (WindowState == FormWindowState.Normal)
            {
                // Clears the MaximumSize that the WindowState setter imposes when maximizing.
                // Without this, the restored window would stay capped at the working-area size.
                this.MaximumSize = Size.Empty;
            }
            if (m_buttonMax != null)
            {
                // Swaps the tooltip and images of the maximize button between the restore look and
                // the maximize look.
                if (m_window_state == FormWindowState.Maximized)
                {
                    m_buttonMax.Tooltip = Localizer.GetString("general.DotNetBar.Restore");
                    Bitmap image = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("a_header.win_ctrls_win_default.png", false);
                    m_buttonMax.ApplyImages(image, AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("a_header.win_ctrls_win_hover.png", false), image, image, null, null, false);
                }
                else
                {
                    Bitmap image = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("a_header.win_ctrls_full_default.png", false);
                    m_buttonMax.Tooltip = Localizer.GetString("general.DotNetBar.Maximize");
                    m_buttonMax.ApplyImages(image, AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("a_header.win_ctrls_full_hover.png", false), image, image, null, null, false);
                }
            }
            // Padding of 3 or 10 px mirrors the border width chosen in OnPaint.
            if (m_window_state == FormWindowState.Maximized)
            {
                this.Padding = new System.Windows.Forms.Padding(3, 0, 3, 0);
            }
            else
            {
                this.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
            }
            if (m_window_state != FormWindowState.Minimized)
            {
                // Only Normal or Maximized is remembered, so RestoreFromMinimized returns to the
                // last visible state.
                m_valid_state = m_window_state;
                base.Location = AdvancedComboBox.CorrectPopupLocation(this, base.Bounds, false);
            }
        }

        public void RestoreFromMinimized()
        {
            // Does nothing unless the cached state is Minimized.
            if (m_window_state != FormWindowState.Minimized)
            {
                return;
            }
            WindowState = m_valid_state;
        }

        /// <summary>
        /// The new keyword hides Form.WindowState. Code that sets the state through a Form
        /// reference skips this setter and its MaximizedBounds setup.
        /// </summary>
        public new virtual FormWindowState WindowState
        {
            get
            {
                return base.WindowState;
            }
            set
            {
                if (value == FormWindowState.Maximized)
                {
                    Screen screen = Screen.FromControl(this);
                    Rectangle size = screen.WorkingArea;
                    // The maximized bounds take the screen's working area, placed at the offset of
                    // the working area from the screen's origin. Example: a working area starting
                    // 40 px below the screen top gives bounds at (0, 40) with the working area's
                    // size.
                    base.MaximizedBounds = new Rectangle(Math.Abs(screen.Bounds.X - size.X), Math.Abs(screen.Bounds.Y - size.Y), size.Width, size.Height);
                    this.MaximumSize = base.MaximizedBounds.Size;
                }
                base.WindowState = value;
            }
        }

        public void Minimize()
        {
            WindowState = FormWindowState.Minimized;
        }

        protected void SetupDragHandlers(Control footer, Control header, Control container = null, Control toolbar = null)
        {
            m_capp_footer = footer;
            m_capp_header = header;
            // The footer gets its own press handler, but it shares the header's move handler,
            // which starts the bottom resize.
            m_capp_footer.MouseDown += onFooterMouseDown;
            m_capp_footer.MouseMove += onHeaderMouseMove;

            m_capp_header.MouseDown += onHeaderMouseDown;
            m_capp_header.MouseMove += onHeaderMouseMove;
            m_capp_header.MouseLeave += onSetCaptionMouseLeave;
            m_capp_header.DoubleClick += OnCaptionDoubleClick;

            // The container is wired only when it is a ToolStripContainer, and the toolbar only
            // when it is an AdvancedToolbar. Other types are ignored without an error.
            var cont = container as ToolStripContainer;
            if (cont != null)
            {
                m_capp_container = cont;
                m_capp_container.MouseDown += onHeaderMouseDown;
                m_capp_container.MouseMove += onHeaderMouseMove;
                m_capp_container.DoubleClick += OnCaptionDoubleClick;
                m_capp_container.MouseLeave += onSetCaptionMouseLeave;
            }

            AccountLookup.AdvancedToolbar toolbarcont = toolbar as AccountLookup.AdvancedToolbar;
            if (toolbarcont != null)
            {
                m_capp_toolbar = toolbarcont;
                m_capp_toolbar.MouseDown += onHeaderMouseDown;
                m_capp_toolbar.MouseMove += onHeaderMouseMove;
                m_capp_toolbar.DoubleClick += OnCaptionDoubleClick;
                m_capp_toolbar.MouseLeave += onSetCaptionMouseLeave;
            }
        }

        /// <summary>
        /// Расширяет устанавливаемую кастомную шапку понадобившемися контроллами
        /// </summary>
        /// <param name="captionControls">Список контроллов, которых нужно добавить к существующим</param>
        protected void AddCaptionControls(params Control[] captionControls)
        {
            // Each added control gets the same press, move, leave and double-click handling as the
            // header. The controls are kept in m_buttons so RemoveCaptionHandlers can detach them.
            for (int i = 0; i < captionControls.Length; i++)
            {
                captionControls[i].MouseDown += onHeaderMouseDown;
                captionControls[i].MouseMove += onHeaderMouseMove;
                captionControls[i].MouseLeave += onSetCaptionMouseLeave;
                captionControls[i].DoubleClick += OnCaptionDoubleClick;
            }
            m_buttons.AddRange(captionControls);
        }

        protected void RemoveDragHandlers()
        {
            // Each registered control is detached and its field cleared. Fields that are already
            // null are skipped, so calling this twice is harmless.
            if (m_capp_footer != null)
            {
                m_capp_footer.MouseDown -= onFooterMouseDown;
                m_capp_footer.MouseMove -= onHeaderMouseMove;
                m_capp_footer = null;
            }
            if (m_capp_header != null)
            {
                m_capp_header.MouseDown -= onHeaderMouseDown;
                m_capp_header.MouseMove -= onHeaderMouseMove;
                m_capp_header.DoubleClick -= OnCaptionDoubleClick;
                m_capp_header.MouseLeave -= onSetCaptionMouseLeave;
                m_capp_header = null;
            }
            if (m_capp_container != null)
            {
                m_capp_container.MouseDown -= onHeaderMouseDown;
                m_capp_container.MouseMove -= onHeaderMouseMove;
                m_capp_container.DoubleClick -= OnCaptionDoubleClick;
                m_capp_container.MouseLeave -= onSetCaptionMouseLeave;
                m_capp_container = null;
            }
            if (m_capp_toolbar != null)
            {
                m_capp_toolbar.MouseDown -= onHeaderMouseDown;
                m_capp_toolbar.MouseMove -= onHeaderMouseMove;
                m_capp_toolbar.DoubleClick -= OnCaptionDoubleClick;
                m_capp_toolbar.MouseLeave -= onSetCaptionMouseLeave;
                m_capp_toolbar = null;
            }
        }

        protected void RemoveCaptionHandlers()
        {
            for (int i = 0; i < m_buttons.Count; i++)
            {
                m_buttons[i].MouseDown -= onHeaderMouseDown;
                m_buttons[i].MouseMove -= onHeaderMouseMove;
                m_buttons[i].MouseLeave -= onSetCaptionMouseLeave;
                m_buttons[i].DoubleClick -= OnCaptionDoubleClick;
            }
        }

        protected void OnCaptionDoubleClick(Object sender, EventArgs e)
        {
            // A ButtonX that is not currently in the header ignores the double-click. Any other
            // sender toggles maximize.
            ButtonX button = sender as ButtonX;
            if (button != null && !button.InHeaderNow)
            {
                return;
            }
            ToggleMaximize();
        }

        /// <summary>
        /// Обработчик события нажатия кнопки мыши на делянке шапки окна
        /// </summary>
        /// <param name="sender">Объект, из которого получено событие</param>
        /// <param name="e">Данные события</param>
        private void onHeaderMouseDown(object sender, MouseEventArgs e)
        {
            ButtonX button = sender as ButtonX;
            if (button != null && !button.InHeaderNow)
            {
                return;
            }
            // The press point is stored in screen coordinates. onHeaderMouseMove compares later
            // moves against it to detect a real drag.
            m_lmb_point = m_capp_header.PointToScreen(e.Location);
            if (e.Button == MouseButtons.Right)
            {
                // A right press also shows the window's system menu at the cursor.
                AdvancedForm.ShowContextMenu(this, Cursor.Position, m_sys_menu);
            }
            Activate();
            // The top 3 px of the header resize the window unless it is maximized. Everywhere else
            // a press prepares a move.
            m_mouse_action = (e.Y < 3 && WindowState != FormWindowState.Maximized) ? WinAPI.MouseAction.ResizeTop : WinAPI.MouseAction.Move;
            ((Control)sender).Capture = false;
        }

        /// <summary>
        /// Обработчик события, когда курсор покидает пределы делянки шапки окна (Совсем вышел за пределы делянки шапки)
        /// </summary>
        /// <param name="sender">Объект, из которого получено событие</param>
        /// <param name="e">Данные события</param>
        private void onSetCaptionMouseLeave(object sender, EventArgs e)
        {
            // Leaving the caption area cancels a prepared but unstarted move or resize.
            m_lmb_point = Point.Empty;
            m_mouse_action = WinAPI.MouseAction.None;
        }

        /// <summary>
        /// Обработчик события, когда кнопка мыши нажата на делянке нижней полосы окна
        /// </summary>
        /// <param name="sender">Объект, из которого получено событие</param>
        /// <param name="e">Данные события</param>
        private void onFooterMouseDown(object sender, MouseEventArgs e)
        {
            if (WindowState == FormWindowState.Normal)
            {
                m_lmb_point = m_capp_footer.PointToScreen(e.Location);
                // Only a press in the bottom 5 px resizes. Example: with a 34 px footer, Y from 29
                // to 33 gives ResizeBottom, and other rows give None.
                m_mouse_action = (m_capp_footer.Height - e.Location.Y < 6) ? WinAPI.MouseAction.ResizeBottom : WinAPI.MouseAction.None;
                ((Control)sender).Capture = false;
                return;
            }
            m_lmb_point = Point.Empty;
        }

        /// <summary>
        /// Обработчик события, когда курсор мыши двигается по делянке шапки окна
        /// </summary>
        /// <param name="sender">Объект, из которого получено событие</param>
        /// <param name="e">Данные события</param>
        private void onHeaderMouseMove(object sender, MouseEventArgs e)
        {
            // A move starts only after the cursor has moved more than 1 px on either axis from the
            // press point, so a click or double-click does not start a drag. Example: pressing at
            // (100, 10) and moving to (102, 10) starts it. Resize actions start on the first move.
            if (m_mouse_action == WinAPI.MouseAction.Move && m_lmb_point != Point.Empty && (Math.Abs(m_capp_header.PointToScreen(e.Location).X - m_lmb_point.X) > 1 || Math.Abs(m_capp_header.PointToScreen(e.Location).Y - m_lmb_point.Y) > 1)
                || m_mouse_action == WinAPI.MouseAction.ResizeTop  || m_mouse_action == WinAPI.MouseAction.ResizeBottom)
            {
                // Clearing the point keeps a started move from being sent again on later moves.
                m_lmb_point = Point.Empty; 
                StartNcDrag(e, m_mouse_action);
            }
            // Only the header itself shows the top-resize cursor, and only in its top 3 px when
            // the window is not maximized.
            if (sender == m_capp_header)
            {
                WinAPI.MouseAction actionTemp = WinAPI.MouseAction.None;
                if (e.Y < 3 && WindowState != FormWindowState.Maximized)
                {
                    actionTemp = WinAPI.MouseAction.ResizeTop;
                }
                ((Control)sender).Cursor = AdvancedForm.ProcessCursor(actionTemp);
            }
        }

        /// <summary>
        /// Переопределяем метод конечной обработки сообщений
        /// </summary>
        /// <param name="m">Значения сообщения</param>
        protected override void WndProc(ref Message m)
        {
            // When message 0x210 arrives while the form is unfocused and NeedOneClickActivation
            // returns true, the form takes focus before normal processing.
            if (m.Msg == 0x210 && this.CanFocus && !this.Focused && !this.ContainsFocus && NeedOneClickActivation())
            {
                this.Focus();
            }
            // Message 787 opens the saved system menu at the cursor.
            if (m.Msg == 787)
            {
                AdvancedForm.ShowContextMenu(this, Cursor.Position, m_sys_menu);
            }
            // Message 562 resets the drag action and the cursor state. Every message is still
            // passed on to base.WndProc.
            if (m.Msg == 562)
            {
                m_mouse_action = WinAPI.MouseAction.None;
                this.Cursor = Cursors.Default;
                m_local_mouse_action = WinAPI.MouseAction.None;
            }
            base.WndProc(ref m);
        }

        protected virtual bool NeedOneClickActivation()
        {
            // Returns false here. Derived forms override it to enable focus on the first click.
            return false;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // The system menu handle is fetched only once and kept across handle re-creation.
            if (m_sys_menu == IntPtr.Zero)
            {
                m_sys_menu = WinAPI.GetSystemMenu(this.Handle, false);
            }
            int style = WinAPI.GetWindowLong(this.Handle, -16);
            // Clears bit 0x80000 from the window value at index -16, after the system menu has
            // been obtained.
            WinAPI.SetWindowLong(this.Handle, -16, style & ~0x80000);
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams createParams = base.CreateParams;
                createParams.ClassStyle |= 131072;
                createParams.Style |= 131072;
                createParams.ClassStyle |= 8;
                // Bit 0x80000 is added only while m_sys_menu is still zero. The first window
                // therefore has it when OnHandleCreated calls GetSystemMenu, and handles created
                // later do not.
                if (m_sys_menu == IntPtr.Zero)
                {
                    createParams.Style |= 0x80000;
                }
                return createParams;
            }
        }
    }
}
