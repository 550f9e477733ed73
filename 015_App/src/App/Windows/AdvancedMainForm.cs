/*
 * A borderless main window that paints its own one-pixel side borders and handles moving,
 * resizing, maximizing and the system menu itself. A press on the form's edges, or on registered
 * header, footer, container, toolbar or caption controls, sets captionAction. A later mouse move
 * passes that action to Windows as a non-client left-button press through StartNonClientDrag, and
 * the system then carries out the move or resize. captionAction, prmsPoint and oldAction are
 * shared by all these handlers and are reset on mouse up, on mouse leave and on one window
 * message. The WindowState override sizes the maximized window to the current screen's working
 * area, and OnWindowStateChanged swaps the maximize/restore button images and re-checks the window
 * location.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using AccountLookup;
using Controls2;
using Core2;
using OrderEntry2;
using Resources;
using HitTestArea = Interop.NativeMethods.MouseAction;
using PInvoke = Interop.NativeMethods;

namespace App.Windows
{
    [ScreenName("AdvancedMainForm")]
    public partial class AdvancedMainForm : BaseForm
	{
		public AdvancedMainForm()
		{
			hMenu = IntPtr.Zero;
			constAccentColorControlList = new List<Control>();
            this.FormBorderStyle = FormBorderStyle.None;

            this.DoubleBuffered = true;

            // One pixel of side padding keeps child controls off the columns that OnPaint fills
            // with the border colour.
            this.Padding = new Padding(1, 0, 1, 0);

			// ResizeRedraw repaints the whole form on resize, so the right border column is drawn
			// again at the new edge.
			this.SetStyle(ControlStyles.ResizeRedraw, true);

			this.Font = AppContext2.Instance.GetFonts().FormFont;

            // The restore location X depends on whether the explorer view is visible: 20 when
            // visible, 34 otherwise. The program has no explorer view (nothing declares its
            // visibility flag), so it is the value for a hidden one.
            restoreLocationX = 34;
		}

        /// <summary>
        /// Reads return Padding; the setter discards the assigned value.
        /// </summary>
        public Padding BorderPadding
        {
            get { return Padding; }
            set { return; }
        }

        /// <summary>
        /// Empty, so the form never erases its own background before painting.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }


        protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			
			Graphics g = e.Graphics;
			int p = 1;
			
			// Fills p-pixel columns at the left and right edges over the full height, matching the
			// side padding; top and bottom edges are not drawn here.
			g.FillRectangle(AppContext2.Instance.ThemeColors.Brushes.WindowBorderDefaultPen.Brush, 0, 0, p, Height);
			g.FillRectangle(AppContext2.Instance.ThemeColors.Brushes.WindowBorderDefaultPen.Brush, Width - p, 0, p, Height);
		}

        /// <summary>
        /// Sending WM_NCLBUTTONDOWN with the hit-test code as wParam makes Windows treat the press
        /// as one on that non-client part and run its own move or size loop. Mouse capture must
        /// already be released, which every press handler here does first.
        /// </summary>
        protected void StartNonClientDrag(System.Windows.Forms.MouseEventArgs e, HitTestArea code)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                PInvoke.SendMessage(
                    this.Handle,
                    PInvoke.WM_NCLBUTTONDOWN,
                    (IntPtr)(int)code,
                    System.IntPtr.Zero);
            }
        }

        /// <summary>
        /// Only normal windows report edges. X == 0 is the left edge and X == Width - 1 the right,
        /// and within 20 pixels of the top or bottom a side becomes a corner: with Width 800 and
        /// Height 600, (799, 590) gives BottomRight and (0, 300) gives Left. Top and bottom are
        /// never returned here; the header and footer handlers cover them.
        /// </summary>
        protected virtual HitTestArea GetMouseAction(Point e)
        {
            if (WindowState != FormWindowState.Normal)
                return HitTestArea.None;

            if (e.X >= 0 && e.X < 1 && e.Y < 20)
                return HitTestArea.TopLeft;
            else if (e.X >= 0 && e.X < 1 && e.Y > (Height - 20))
                return HitTestArea.BottomLeft;
            else if (e.X >= 0 && e.X < 1)
                return HitTestArea.Left;
            else if (e.X >= this.Width - 1 && e.Y < 20)
                return HitTestArea.TopRight;
            else if (e.X >= this.Width - 1 && e.Y > (Height - 20))
                return HitTestArea.BottomRight;
            else if (e.X >= this.Width - 1)
                return HitTestArea.Right;

            return HitTestArea.None;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Releasing capture on an edge hit lets the non-client message sent on the next move
            // take over the mouse.
            captionAction = GetMouseAction(e.Location);

            if (captionAction != HitTestArea.None)
            {
                this.Capture = false;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // While an action is pending, every move resends the non-client press.
            if (captionAction != HitTestArea.None)
                StartNonClientDrag(e, captionAction);

            HitTestArea action = GetMouseAction(e.Location);

            // The cursor is changed only when the hovered region changes, not on every move.
            if (action != oldAction)
            {
                this.Cursor = AdvancedForm.ProcessCursor(action);
                oldAction = action;
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            this.Cursor = Cursors.Default;
            oldAction = HitTestArea.None;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            captionAction = HitTestArea.None;
            this.Cursor = Cursors.Default;
            oldAction = HitTestArea.None;
        }

        /// <summary>
        /// Goes through the overriding WindowState, so maximized bounds are computed first.
        /// </summary>
        public void ToggleMaximize()
        {
            if (WindowState == FormWindowState.Normal)
                WindowState = FormWindowState.Maximized;
            else
                WindowState = FormWindowState.Normal;
        }

        /// <summary>
        /// Window-state changes are detected here by comparing with the last seen state, before
        /// base handling runs.
        /// </summary>
        protected override void OnClientSizeChanged(EventArgs e)
        {
            if (WindowState != oldWindowState)
            {
                oldWindowState = WindowState;
                OnWindowStateChanged(e);
            }

            base.OnClientSizeChanged(e);
        }

        /// <summary>
        /// oldWindowState already holds the new state when this runs, so the Maximized branch means
        /// the window has just maximized and the button offers Restore. Normal clears the
        /// MaximumSize that the WindowState setter imposed.
        /// </summary>
        protected virtual void OnWindowStateChanged(EventArgs e)
        {
            if (WindowState == FormWindowState.Normal)
                this.MaximumSize = Size.Empty;

            if (buttonMaximizeRestore != null)
            {
                if (oldWindowState == FormWindowState.Maximized)
                {
                    buttonMaximizeRestore.Tooltip = global::Charting.Localization2.Translate("general.DotNetBar.Restore");
                    Bitmap b = AppContext2.Instance.ThemeColors.GetBitmap("a_header.win_ctrls_win_default.png", false);
                    buttonMaximizeRestore.ApplyImages(b, AppContext2.Instance.ThemeColors.GetBitmap("a_header.win_ctrls_win_hover.png", false), b, b, null, null, false);
                }
                else
                {
                    Bitmap b = AppContext2.Instance.ThemeColors.GetBitmap("a_header.win_ctrls_full_default.png", false);
                    buttonMaximizeRestore.Tooltip = global::Charting.Localization2.Translate("general.DotNetBar.Maximize");
                    buttonMaximizeRestore.ApplyImages(b, AppContext2.Instance.ThemeColors.GetBitmap("a_header.win_ctrls_full_hover.png", false), b, b, null, null, false);
                }
            }

            this.Padding = new Padding(1, 0, 1, 0);

            // oldWindowState_ remembers the last non-minimized state for RestoreFromMinimized, and
            // the location is corrected only when the window is not minimized.
            if (oldWindowState != FormWindowState.Minimized)
            {
                oldWindowState_ = oldWindowState;
                this.Location = AdvancedComboBox.CorrectPopupLocation(this, this.Bounds, false);
            }
        }

		/// <summary>
		/// Returns to the state held before minimizing and does nothing unless the last seen state
		/// is Minimized.
		/// </summary>
		public void RestoreFromMinimized()
		{
			if (oldWindowState == FormWindowState.Minimized)
				WindowState = oldWindowState_;
		}
		/// <summary>
		/// Declared with new, so it runs only when the caller's static type is AdvancedMainForm or
		/// a subclass; code holding a Form reference sets the base property and skips the bounds
		/// computation.
		/// </summary>
		public new virtual FormWindowState WindowState
		{
			get{ return base.WindowState; }
			set
			{						
				if (value == FormWindowState.Maximized)
				{
					Screen screen = Screen.FromControl(this);
					Rectangle r = screen.WorkingArea;
					// MaximizedBounds are relative to the screen: offset by the gap between screen
					// and working area, sized to the working area. A 1920x1080 screen whose
					// working area starts 60 pixels in from the left gives (60, 0, 1860, 1080).
					MaximizedBounds = new Rectangle(Math.Abs(screen.Bounds.X - r.X), Math.Abs(screen.Bounds.Y - r.Y), r.Width, r.Height);
					MaximumSize = MaximizedBounds.Size;
				}
				
				base.WindowState = value;
			}
		}

        public void MinimizeWindow()
        {
            this.WindowState = FormWindowState.Minimized;
        }

		/// <summary>
		/// The footer only gets press and move, which serve the bottom-edge resize, while the
		/// header gets full caption handling. Container and toolbar are hooked only when they are a
		/// ToolStripContainer and an AdvancedToolStrip, and footer and header must be non-null.
		/// Calling this again without UnregisterCaptionHandlers subscribes the handlers a second
		/// time.
		/// </summary>
		protected void RegisterCaptionHandlers(Control footer, Control header, Control container = null,
		                                          Control toolbar = null)
		{
			prmsFooter = footer;
			prmsHeader = header;
			
			prmsFooter.MouseDown += OnMouseDown;
			prmsFooter.MouseMove += OnMouseMove;
			
			prmsHeader.MouseDown += PrmsHeaderOnMouseDown;
			prmsHeader.MouseMove += OnMouseMove;
			prmsHeader.MouseLeave += PrmsHeaderOnMouseLeave;
			prmsHeader.DoubleClick += this.OnCaptionDoubleClick;
			
			ToolStripContainer t = container as ToolStripContainer;
			if (t != null)
			{
				prmsContainer = t;
				
				prmsContainer.MouseDown += PrmsHeaderOnMouseDown;
				prmsContainer.MouseMove += OnMouseMove;
				prmsContainer.DoubleClick += this.OnCaptionDoubleClick;
				prmsContainer.MouseLeave += PrmsHeaderOnMouseLeave;
			}
			
			AdvancedToolStrip bm = toolbar as AdvancedToolStrip;
			if (bm != null)
			{
				prmsToolbar = bm;
				
				prmsToolbar.MouseDown += PrmsHeaderOnMouseDown;
				prmsToolbar.MouseMove += OnMouseMove;
				prmsToolbar.DoubleClick += this.OnCaptionDoubleClick;
				prmsToolbar.MouseLeave += PrmsHeaderOnMouseLeave;
			}
		}

		protected void RegisterCaptionControls(params Control[] captionControls)
		{
			for (int i = 0; i < captionControls.Length; ++i)
			{
				captionControls[i].MouseDown += PrmsHeaderOnMouseDown;
				captionControls[i].MouseMove += OnMouseMove;
				captionControls[i].MouseLeave += PrmsHeaderOnMouseLeave;
				captionControls[i].DoubleClick += OnCaptionDoubleClick;
			}
			
			// The controls are remembered so UnregisterCaptionControls can detach the same
			// handlers.
			constAccentColorControlList.AddRange(captionControls);
		}

		protected void UnregisterCaptionHandlers()
		{
			if (prmsFooter != null)
			{
				prmsFooter.MouseDown -= OnMouseDown;
				prmsFooter.MouseMove -= OnMouseMove;
				prmsFooter = null;
			}
			
			if (prmsHeader != null)
			{
				prmsHeader.MouseDown -= PrmsHeaderOnMouseDown;
				prmsHeader.MouseMove -= OnMouseMove;
				prmsHeader.DoubleClick -= OnCaptionDoubleClick;
				prmsHeader.MouseLeave -= PrmsHeaderOnMouseLeave;
				prmsHeader = null;
			}
			
			if (prmsContainer != null)
			{
				prmsContainer.MouseDown -= PrmsHeaderOnMouseDown;
				prmsContainer.MouseMove -= OnMouseMove;
				prmsContainer.DoubleClick -= this.OnCaptionDoubleClick;
				prmsContainer.MouseLeave -= PrmsHeaderOnMouseLeave;
				prmsContainer = null;
			}
			
			if (prmsToolbar != null)
			{
				prmsToolbar.MouseDown -= PrmsHeaderOnMouseDown;
				prmsToolbar.MouseMove -= OnMouseMove;
				prmsToolbar.DoubleClick -= this.OnCaptionDoubleClick;
				prmsToolbar.MouseLeave -= PrmsHeaderOnMouseLeave;
				prmsToolbar = null;
			}
		}

		protected void UnregisterCaptionControls()
		{
			foreach (Control control in constAccentColorControlList)
			{
				control.MouseDown -= PrmsHeaderOnMouseDown;
				control.MouseMove -= OnMouseMove;
				control.MouseLeave -= PrmsHeaderOnMouseLeave;
				control.DoubleClick -= OnCaptionDoubleClick;
			}
		}

		/// <summary>
		/// For a HeaderControl sender, toggles only while InHeaderNow is true; any other sender
		/// always toggles.
		/// </summary>
		protected void OnCaptionDoubleClick(object sender, EventArgs e)
		{
			HeaderControl tc = sender as HeaderControl;
			if (tc != null && tc.InHeaderNow == false)
			{
				return;
			}
			
			this.ToggleMaximize();
		}

		 /// <summary>
		 /// Right-click opens the system menu. In a non-maximized window the top 3 pixels start a
		 /// Top resize; anywhere else a Caption move becomes pending. Capture is released so that
		 /// the later non-client message can take over.
		 /// </summary>
		 private void PrmsHeaderOnMouseDown(object sender, MouseEventArgs e)
        {
            HeaderControl tc = sender as HeaderControl;
            if (tc != null && tc.InHeaderNow == false)
                return;

            prmsPoint = prmsHeader.PointToScreen(e.Location);

            if (e.Button == MouseButtons.Right)
                AdvancedForm.ShowContextMenu(this, Cursor.Position, hMenu);

            Activate();

            captionAction = e.Y < 3 && this.WindowState != FormWindowState.Maximized ? HitTestArea.Top : HitTestArea.Caption;

            ((Control)sender).Capture = false;
        }

        /// <summary>
        /// Leaving the header drops any pending move, so a press followed by leaving starts
        /// nothing.
        /// </summary>
        private void PrmsHeaderOnMouseLeave(object sender, EventArgs e)
        {
            prmsPoint = Point.Empty;
            captionAction = HitTestArea.None;
        }

        /// <summary>
        /// Presses count only in the normal state. The bottom 6 pixels start a Bottom resize, so
        /// with a 30-pixel footer Y = 26 qualifies (30 - 26 = 4). A press elsewhere clears the
        /// action.
        /// </summary>
        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            if (this.WindowState == FormWindowState.Normal)
            {
                prmsPoint = prmsFooter.PointToScreen(e.Location);

                if (prmsFooter.Height - e.Location.Y < 6)
                    captionAction = HitTestArea.Bottom;
                else
                    captionAction = HitTestArea.None;

                ((Control)sender).Capture = false;

            }
            else
            {
                prmsPoint = Point.Empty;
                return;
            }
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // A Caption move starts only after the pointer travels more than 1 pixel from the
            // press point, so plain clicks and double-clicks never start a drag; Top and Bottom
            // resizes start at once.
            if (((captionAction == HitTestArea.Caption && prmsPoint != Point.Empty) && (Math.Abs(prmsHeader.PointToScreen(e.Location).X - prmsPoint.X) > 1 || Math.Abs(prmsHeader.PointToScreen(e.Location).Y - prmsPoint.Y) > 1))
                || (captionAction == HitTestArea.Top || captionAction == HitTestArea.Bottom))
            {
                // prmsPoint is cleared first, so a pending move is sent once rather than on each
                // following move.
                prmsPoint = Point.Empty;
                StartNonClientDrag(e, captionAction);
            }

            // Over the header the cursor shows the top-resize shape in the same 3-pixel strip that
            // PrmsHeaderOnMouseDown treats as a resize.
            if (sender == prmsHeader)
                if (e.Y < 3 && this.WindowState != FormWindowState.Maximized)
                    ((Control)sender).Cursor = AdvancedForm.ProcessCursor(HitTestArea.Top);
                else
                    ((Control)sender).Cursor = AdvancedForm.ProcessCursor(HitTestArea.None);
        }

        protected override void WndProc(ref Message m)
        {
            // For this message, an unfocused form that can take focus focuses itself when
            // NeedOneClickActivation allows it.
            if (m.Msg == 0x210
                && this.CanFocus && !this.Focused && !this.ContainsFocus
                && NeedOneClickActivation())
            {
                this.Focus();
            }

            // This message opens the system menu at the cursor.
            if (m.Msg == 0x313)
            {
                AdvancedForm.ShowContextMenu(this, Cursor.Position, hMenu);
            }
           
            // This message clears the pending action and cursor state, as a mouse up does; every
            // message still reaches base.WndProc.
            if (m.Msg == 0x232)
            {
                captionAction = HitTestArea.None;
                this.Cursor = Cursors.Default;
                oldAction = HitTestArea.None;
            }
            
            base.WndProc(ref m);
        }

        /// <summary>
        /// Returns false here, which keeps the focus step in WndProc off unless a subclass
        /// overrides it.
        /// </summary>
        protected virtual bool NeedOneClickActivation()
        {
            return false;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            // The system menu handle is fetched once and kept when the handle is re-created.
            if (hMenu == IntPtr.Zero)
                hMenu = PInvoke.GetSystemMenu(this.Handle, false);

            // CreateParams adds bit 0x80000 only while hMenu is zero. The first window is
            // therefore created with it, the menu is fetched, and the bit is then cleared on the
            // live window; later re-creations never include it.
            int currentStyle = PInvoke.GetWindowLong(this.Handle, PInvoke.GWL_STYLE);
            PInvoke.SetWindowLong(this.Handle, PInvoke.GWL_STYLE, currentStyle & ~0x80000);
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams createParams = base.CreateParams;
                // The drop-shadow class style is added only when Aero support is absent; the other
                // bits below are added in every case.
                if (!PInvoke.HasAeroSupport)
                    createParams.ClassStyle |= PInvoke.CS_DROPSHADOW;
                createParams.Style |= 0x20000;
                createParams.ClassStyle |= 0x8;
                if (this.hMenu == IntPtr.Zero)
                    createParams.Style |= 0x80000;

                return createParams;
            }
        }
    }
}
