/*
 * A themed context menu that an AllowOpen flag can lock shut. Each instance takes a session GUID
 * and the theme's 12 px font when it is created. When it opens on a multi-monitor setup, it is
 * kept inside the right edge of the screen under the cursor. When desktop composition is on, it
 * drops the CS_DROPSHADOW class style and extends a DWM frame on non-client paint instead.
 * HideRedundantSeparators is a separate static helper for tidying separators in any item
 * collection.
 */
using System;
using Interop;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using AdvancedControls;
using App.Runtime;
using App.Shared;

namespace Controls
{
	[ToolboxItem(false)]
	[ComponentName("LockableMenu")]
	public class LockableContextMenu : ContextMenuStrip, IIdentifiedItem
	{
		public string Guid { get; }
		/// <summary>
		/// Backing delegate for StateChanged. Dispose clears it so the menu no longer references
		/// its subscribers.
		/// </summary>
		private EventHandler stateChangedHandler;
		public event EventHandler StateChanged
		{
			add { stateChangedHandler += value; }
			remove { if (stateChangedHandler != null) stateChangedHandler -= value; }
		}
		/// <summary>
		/// Nothing in this class calls this method, so callers must raise the event themselves.
		/// </summary>
		public void RaiseStateChanged()
		{
			var e = new EventArgs();
			if (stateChangedHandler != null)
				stateChangedHandler(this, e);
		}

		/// <summary>
		/// When this is false, OnOpening cancels every attempt to show the menu.
		/// </summary>
		public bool AllowOpen = true;

		public LockableContextMenu()
		{
			Guid = SessionIdProvider.CreateSessionGuid();
			Font = ThemeManager.Instance.ThemeState.Font12;
		}

		public LockableContextMenu(IContainer container) : base(container)
		{
			Guid = SessionIdProvider.CreateSessionGuid();
			Font = ThemeManager.Instance.ThemeState.Font12;
		}

		protected override void Dispose(bool disposing)
		{
			stateChangedHandler = null;
			base.Dispose(disposing);
		}

		protected override void OnOpening(CancelEventArgs e)
		{
			if (!AllowOpen)
				e.Cancel = true;
			base.OnOpening(e);
			
			// The tooltip is hidden even when the opening was cancelled.
			ToolTipForm.Instance.HideTip();
		}

		protected override void OnOpened(EventArgs e)
		{
			if (Screen.AllScreens.Length > 1)
			{
				var scr = Screen.FromPoint(Cursor.Position);
				// If the menu runs past the right edge of the screen, it is moved to end at that
				// edge and its submenus open to the left. For example, with a screen right of
				// 1920, X of 1800 and Width of 200: 120 is less than 200, so X becomes 1720.
				if (scr.Bounds.Right - Bounds.Location.X < Width)
				{
					Bounds = new Rectangle(scr.Bounds.Right - Width, Bounds.Y, Bounds.Width, Bounds.Height);
					DefaultDropDownDirection = ToolStripDropDownDirection.Left;
				}
				else
				{
					DefaultDropDownDirection = ToolStripDropDownDirection.Default;
				}
			}
			base.OnOpened(e);
		}

		protected override CreateParams CreateParams
		{
			get
			{
				var cp = base.CreateParams;
				if (NativeMethods.IsAeroEnabled)
				{
					// This clears the same bit as NativeMethods.CS_DROPSHADOW; WndProc then
					// extends the DWM frame in its place.
					cp.ClassStyle &= ~0x20000;
				}
				return cp;
			}
		}

		protected override void WndProc(ref Message m)
		{
			// On WM_NCPAINT, this sets DWMWA_NCRENDERING_POLICY (2) to DWMNCRP_ENABLED (2) and
			// extends the frame 1 pixel into the bottom of the client area.
			if (m.Msg == 0x85 && NativeMethods.IsAeroEnabled)
			{
				var val = 2;
				NativeMethods.DwmSetWindowAttribute(Handle, 2, ref val, 4);
				var v = new NativeMethods.FrameExtents
				{
					BottomHeight = 1,
					LeftWidth = 0,
					RightWidth = 0,
					TopHeight = 0
				};
				NativeMethods.DwmExtendFrameIntoClientArea(Handle, ref v);
			}

			base.WndProc(ref m);
		}

		/// <summary>
		/// A separator is shown only if an available non-separator item has appeared since the
		/// previous separator and the separator is not the last item; submenus are handled
		/// recursively. For example, [A, sep, sep, B] shows the first separator and hides the
		/// second. The backward pass then hides any separators that follow the last available item.
		/// </summary>
		public static void HideRedundantSeparators(ToolStripItemCollection menuItems)
		{
			var isSepVisible = false;
			ToolStripItem item = null;

			for (var i = 0; i < menuItems.Count; i++)
			{
				item = menuItems[i];

				// Unavailable non-separator items neither count as content nor reset the flag.
				if (item is ToolStripSeparator == false && item.Available)
				{
					var dropDownItem = item as ToolStripMenuItem;

					if (dropDownItem != null && dropDownItem.DropDownItems != null && dropDownItem.DropDownItems.Count > 0)
						HideRedundantSeparators(dropDownItem.DropDownItems);

					isSepVisible = true;
				}
				else if (item is ToolStripSeparator)
				{
					if (isSepVisible && i != menuItems.Count - 1)
						item.Visible = true;
					else
						item.Visible = false;

					isSepVisible = false;
				}
			}

			for (var n = menuItems.Count - 1; n >= 0; n--)
			{
				item = menuItems[n];

				if (item is ToolStripSeparator == false && item.Available)
					break;
				if (item is ToolStripSeparator && item.Available)
					item.Visible = false;
			}
		}
	}
}
