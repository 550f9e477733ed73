/*
 * Shows a borderless, top-most popup window at a screen point and hides it on Escape, on
 * deactivation, or on a click outside its bounds. ShowForm places and shows the window, marks it
 * shown and installs a mouse hook on the current thread. HideForm raises Hiding, hides the window
 * and removes the hook, so the two calls go in pairs. While the hook is installed, MouseHookProc
 * turns screen mouse messages into the form's MouseDown, MouseMove, MouseUp, MouseEnter and
 * MouseLeave events, and decides which messages go on to their target windows.
 */
using System;
using Interop;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using App.Runtime;

namespace AdvancedControls
{
	[ComponentName("AdvancedPopupForm")]
	public class AdvancedPopupForm : AdvancedForm
	{
		/// <summary>
		/// Set by ShowForm and cleared by HideForm. Hide called from elsewhere, as in OnDeactivate,
		/// leaves it unchanged.
		/// </summary>
		bool isShown;
		private EventHandler FormHiding;

		public event EventHandler Hiding
		{
			add
			{
				FormHiding += value;
			}
			remove
			{
				FormHiding -= value;
			}
		}

		public bool IsShown
		{
			get
			{
				return isShown;
			}
		}

		/// <summary>
		/// PassThroughOutside lets mouse input outside the bounds reach other windows instead of
		/// hiding the popup. CheckChildBounds passes input over a child control straight on, so the
		/// child handles it. ActivateOnShow decides whether showing activates the form; when it is
		/// false, the hook keeps handled button and move messages from reaching their target
		/// windows.
		/// </summary>
		public bool PassThroughOutside;
		public bool CheckChildBounds = true;
		public bool ActivateOnShow = true;

		/// <summary>
		/// Set by a left or right button press inside the popup and cleared on left button up. It
		/// chooses the button reported in synthesized MouseMove events.
		/// </summary>
		private bool leftButtonPressed;
		protected bool mouseInside;

		/// <summary>Whether the popup hides itself when it loses activation.</summary>
		public bool CloseOnDeactivate { get; set; }

		public bool KeepOnTop { get => TopMost; set => TopMost = value; }

		public bool IsMouseOver => mouseInside;

		/// <summary>
		/// The names the pop-up's users call: a handler of the pop-up's hiding (the date pop-up is done
		/// when its calendar hides), whether it is shown, and whether the mouse is over it.
		/// </summary>
		public void AddPanelDisplayedHandler(EventHandler handler) { Hiding += handler; }

		public void RemovePanelDisplayedHandler(EventHandler handler) { Hiding -= handler; }

		public bool IsOpened() { return IsShown; }

		public bool mouseOverChart() { return IsMouseOver; }

		protected override void OnDeactivate(EventArgs e)
		{
			base.OnDeactivate(e);
			// Calls Hide directly, so unlike HideForm it does not raise Hiding, clear isShown or
			// remove the mouse hook.
			if (CloseOnDeactivate)
				Hide();
		}

		/// <summary>
		/// Static, so it is shared by every popup. It keeps the hook delegate referenced while
		/// native code can call it, and while it is set, HookState(true) on any other instance
		/// returns without installing a hook.
		/// </summary>
		static NativeMethods.HookProcedure hookProcedure;
		public int hookHandle;

		private IContainer components;

		protected AdvancedPopupForm() : base(false)
		{
			InitializeComponent();
			// KeyPreview lets the form see key events before the focused child control does.
			KeyPreview = true;
			HasCaption = false;
			DrawThemeFooter = false;
			Font = ThemeManager.Instance.ThemeState.DefaultFont;
		}

		public virtual void Localize()
		{
		}

		public virtual void ShowForm(Point Location, object parameter = null)
		{
			isShown = true;
			// The requested rectangle goes through AdvancedComboBox.CorrectPopupLocation, and the
			// window is placed at the point it returns rather than at Location.
			Point corrected = AdvancedComboBox.CorrectPopupLocation(null, new Rectangle(Location, Size), false);
			// Position with (IntPtr)(-1) before showing; flag 16 is used instead of 4 when the
			// popup must not take activation.
			NativeMethods.SetWindowPos(Handle, (IntPtr)(-1), corrected.X, corrected.Y, Width, Height, (uint)(ActivateOnShow ? 4 : 16));
			NativeMethods.ShowWindow(Handle, 4);
			if (ActivateOnShow)
				AdvancedForm.IAmActiveForm(this);

			// Reset so that the first hooked move inside the bounds raises MouseEnter. The hook is
			// installed last, after the window is in place.
			mouseInside = false;
			BringToFront();
			HookState(true);
		}

		public virtual void HideForm(object parameter = null)
		{
			// A second call after hiding does nothing unless the form is modal. Hiding is raised
			// before Hide, while the popup is still visible.
			if (!isShown && !Modal)
				return;
			OnFormHiding();

			Hide();
			isShown = false;

			HookState(false);
		}

		protected override void ProcessKey(Keys key)
		{
			if (key == Keys.Escape)
				HideForm();
		}

		private void OnFormHiding()
		{
			if (FormHiding != null)
				FormHiding(this, EventArgs.Empty);
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams baseParams = base.CreateParams;

				ProcessCreateParams(baseParams);
				return baseParams;
			}
		}

		protected virtual void ProcessCreateParams(CreateParams cp)
		{
			// Adds the drop-shadow class style unless NativeMethods.NoDropShadow is set.
			// Subclasses override this method to change the create parameters.
			if (!NativeMethods.NoDropShadow)
				cp.ClassStyle |= 0x20000; //CS_DROPSHADOW
		}

		protected override void WndProc(ref Message m)
		{
			switch (m.Msg)
			{
				case 0x0006: //WM_ACTIVATE
					// A deactivation message, with WParam zero, hides the popup only when it
					// activated on show and is not modal, and ChekOtherVisibleParams can veto it
					// in a subclass. The message still goes on to base.WndProc.
					if (ActivateOnShow && m.WParam == IntPtr.Zero && !Modal)
					{
						if (ChekOtherVisibleParams())
							HideForm();
					}
					break;

				case 0x0112: //WM_SYSCOMMAND
					{
						// Returning before base.WndProc drops the system move command, so the
						// popup can't be moved that way.
						if ((m.WParam.ToInt32() & 0xfff0) == 0xF010) //SC_MOVE
						{
							return;
						}
						break;
					}
			}

			base.WndProc(ref m);
		}

		protected virtual bool ChekOtherVisibleParams()
		{
			return true;
		}

		public virtual int MouseHookProc(int nCode, IntPtr wParam, IntPtr lParam)
		{
			try
			{
				NativeMethods.MouseHookStruct mstrc = (NativeMethods.MouseHookStruct)(Marshal.PtrToStructure(lParam, typeof(NativeMethods.MouseHookStruct)));

				// Negative codes go to the next hook untouched. The structure is read first, and
				// any exception in the body lands in the catch, which passes the message on.
				if (nCode < 0)
				{
					return NativeMethods.CallNextHookEx(hookHandle, nCode, wParam, lParam);
				}
				Point pointMouse = new Point(mstrc.Pt.X, mstrc.Pt.Y);
				Point clientPointMouse = PointToClient(pointMouse);

				// Inside the bounds, a point over a child control passes straight on so the child
				// handles it; it is tested in client coordinates, as child Bounds are. Other
				// inside points fall through to the button handling below.
				if (Bounds.Contains(pointMouse))
				{
					if (CheckChildBounds)
					{
						foreach (Control control in Controls)
						{
							if (control.Bounds.Contains(clientPointMouse))
								return NativeMethods.CallNextHookEx(hookHandle, nCode, wParam, lParam);
						}
					}
				}
				else if (wParam.ToInt32() == 0x200 && mouseInside) //WM_MOUSEMOVE
				{
					// An outside move after the pointer was inside raises MouseLeave once. It then
					// also runs the move branch below, which keeps mouseInside false and, when
					// ActivateOnShow is false, swallows the move.
					OnMouseLeave(EventArgs.Empty);
					mouseInside = false;
				}
				else
				{
					// Other outside input goes on untouched when PassThroughOutside is set, and
					// plain moves always do. Outside button presses fall through so the branches
					// below can hide the popup and swallow the click.
					if (PassThroughOutside)
						return NativeMethods.CallNextHookEx(hookHandle, nCode, wParam, lParam);
					else if (wParam.ToInt32() == 0x200) //WM_MOUSEMOVE
						return NativeMethods.CallNextHookEx(hookHandle, nCode, wParam, lParam);
				}

				// A non-zero return keeps the message from its target window. A click outside
				// hides the popup and is swallowed. With ActivateOnShow false, handled input
				// inside is swallowed too, so the inactive popup gets it only through the
				// synthesized events.
				if (wParam.ToInt32() == 0x201) //WM_LBUTTONDOWN
				{
					if (Bounds.Contains(pointMouse))
					{
						leftButtonPressed = true;
						OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, clientPointMouse.X, clientPointMouse.Y, 0));
					}
					else
					{
						HideForm();
						return -1;
					}

					if (!ActivateOnShow)
						return -1;
				}
				else if (wParam.ToInt32() == 0x204) //WM_RBUTTONDOWN
				{
					if (Bounds.Contains(pointMouse))
					{
						leftButtonPressed = true;
						OnMouseDown(new MouseEventArgs(MouseButtons.Right, 1, clientPointMouse.X, clientPointMouse.Y, 0));
					}
					else
					{
						HideForm();
						return -1;
					}

					if (!ActivateOnShow)
						return -1;
				}
				else if (wParam.ToInt32() == 0x200) //WM_MOUSEMOVE
				{
					if (Bounds.Contains(pointMouse))
					{
						OnMouseMove(new MouseEventArgs(leftButtonPressed ? MouseButtons.Left : MouseButtons.None,
							1, clientPointMouse.X, clientPointMouse.Y, 0));

						if (!mouseInside)
							OnMouseEnter(EventArgs.Empty);
					}

					mouseInside = Bounds.Contains(pointMouse);

					if (!ActivateOnShow)
						return -1;
				}
				else if (wParam.ToInt32() == 0x202) //WM_LBUTTONUP
				{
					leftButtonPressed = false;
					OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, clientPointMouse.X, clientPointMouse.Y, 0));

					if (!ActivateOnShow)
						return -1;
				}
				else if (wParam.ToInt32() == 0xa2) //WM_NCLBUTTONUP
				{
					// A non-client left button up that gets this far hides the popup and is
					// swallowed.
					HideForm();
					return -1;
				}
				else if (wParam.ToInt32() == 0x207) //WM_MBUTTONDOWN
				{
					if (Bounds.Contains(pointMouse))
					{
						OnMouseDown(new MouseEventArgs(MouseButtons.Middle, 1, clientPointMouse.X, clientPointMouse.Y, 0));
					}
					else
					{
						HideForm();
						return -1;
					}

					if (!ActivateOnShow)
						return -1;
				}
			}
			catch
			{
				return NativeMethods.CallNextHookEx(hookHandle, nCode, wParam, lParam);
			}

			return NativeMethods.CallNextHookEx(hookHandle, nCode, wParam, lParam);
		}

		public virtual void HookState(bool state)
		{
			try
			{
				if (state)
				{
					// Installing again while a hook is held does nothing. A leftover handle on
					// this instance is released before a new hook is set on the current thread.
					if (hookProcedure != null)
						return;

					if (hookHandle != 0)
						NativeMethods.UnhookWindowsHookEx(hookHandle);

					hookProcedure = MouseHookProc;
					hookHandle = NativeMethods.SetWindowsHookEx(7, hookProcedure, IntPtr.Zero, NativeMethods.GetCurrentThreadId());
				}
				else
				{
					// Clearing hookProcedure lets the next ShowForm, on this or another instance,
					// install a fresh hook. The catch blocks keep hook failures from escaping.
					if (hookHandle != 0)
					{
						NativeMethods.UnhookWindowsHookEx(hookHandle);
						hookHandle = 0;
						hookProcedure = null;
					}
				}
			}
			catch
			{ }
		}

		protected override void Dispose(bool disposing)
		{
			// The hook is released on both the dispose and finalizer paths, since an installed
			// hook would keep calling MouseHookProc on this instance.
			HookState(false);

			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		void InitializeComponent()
		{
			SuspendLayout();

			AutoScaleMode = AutoScaleMode.None;
			ClientSize = new Size(0x109, 0xf2);

			DoubleBuffered = true;
			ShowInTaskbar = false;

			FormBorderStyle = FormBorderStyle.None;
			Name = "AdvancedPopupForm";
			StartPosition = FormStartPosition.CenterScreen;
			Text = "Advanced Popup Form";
			TopMost = true;

			ResumeLayout(false);
			PerformLayout();
		}
	}
}
