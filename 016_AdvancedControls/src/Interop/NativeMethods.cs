using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Interop
{
	/// <summary>
	/// Thin P/Invoke declarations over user32; each method passes its arguments straight to the
	/// native function of the same name, so struct layouts and argument widths must match the
	/// native signatures.
	/// </summary>
	public class NativeMethods
	{
		/// <summary>
		/// Generic off/on state values for callers of these functions.
		/// </summary>
		public const int StateOff = 0x0;
		public const int StateOn = 0x1;

		[DllImport("user32.dll", EntryPoint = "GetDesktopWindow")]
		public static extern IntPtr GetDesktopWindow();

		/// <summary>
		/// This overload takes the window handle as an int; the IntPtr overload further down
		/// reaches the same entry point.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "GetWindowDC")]
		public static extern IntPtr GetWindowDC(int ptr);

		[DllImport("user32.dll", EntryPoint = "CreateCaret")]
		public static extern bool CreateCaret(IntPtr hWnd, int hBitmap, int nWidth, int nHeight);

		[DllImport("user32.dll", EntryPoint = "DestroyCaret")]
		public static extern bool DestroyCaret();

		[DllImport("user32.dll", EntryPoint = "SetCaretPos")]
		public static extern bool SetCaretPos(int X, int Y);

		/// <summary>
		/// GetWindowLong and SetWindowLong return and take 32-bit values, so pointer-sized window
		/// data is cut to 32 bits in a 64-bit process.
		/// </summary>
		[DllImport("User32.dll", CharSet = CharSet.Auto, EntryPoint = "GetWindowLong")]
		private static extern Int32 GetWindowLongNative(IntPtr hWnd, int nIndex);

		/// <summary>
		/// Without Win32 a window has no native style (0).
		/// </summary>
		public static Int32 GetWindowLong(IntPtr hWnd, int nIndex)
		{
			return IsWin32 ? GetWindowLongNative(hWnd, nIndex) : 0;
		}

		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern Int32 GetCursorPos(ref Dimensions pos);

		[DllImport("User32.dll", CharSet = CharSet.Auto, EntryPoint = "SetWindowLong")]
		private static extern Int32 SetWindowLongNative(IntPtr hWnd, int nIndex, int newLong);

		/// <summary>
		/// Without Win32 a window has no native style to change, so nothing is set and 0 (no
		/// previous value) comes back.
		/// </summary>
		public static Int32 SetWindowLong(IntPtr hWnd, int nIndex, int newLong)
		{
			return IsWin32 ? SetWindowLongNative(hWnd, nIndex, newLong) : 0;
		}

		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern Int32 GetSystemMetrics(int dwFlags);

		/// <summary>
		/// The result comes back through bRetValue as an int; the Boolean return only says whether
		/// the call succeeded.
		/// </summary>
		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern Boolean SystemParametersInfo(UInt32 uiAction, UInt32 uiParam, ref int bRetValue, UInt32 fWinINI);

		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern bool AnimateWindow(IntPtr hWnd, UInt32 dwTime, UInt32 dwFlags);

		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern bool InvalidateRect(IntPtr hWnd, ref IntRect rect, bool erase);

		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr LoadCursor(IntPtr hInstance, UInt32 cursor);

		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr SetCursor(IntPtr hCursor);

		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr GetFocus();

		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr SetFocus(IntPtr hWnd);

		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern bool ReleaseCapture();

		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern bool WaitMessage();

		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern bool TranslateMessage(ref MessageInfo msg);

		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern bool DispatchMessage(ref MessageInfo msg);

		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern bool PostMessage(IntPtr hWnd, Int32 Msg, UInt32 wParam, UInt32 lParam);

		/// <summary>
		/// wParam and lParam are declared as UInt32 here, so values wider than 32 bits cannot be
		/// passed through this signature.
		/// </summary>
		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern UInt32 SendMessage(IntPtr hWnd, Int32 Msg, UInt32 wParam, UInt32 lParam);

		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern bool GetMessage(ref MessageInfo msg, Int32 hWnd, UInt32 wFilterMin, UInt32 wFilterMax);

		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern bool PeekMessage(ref MessageInfo msg, Int32 hWnd, UInt32 wFilterMin, UInt32 wFilterMax, UInt32 wFlag);

		/// <summary>
		/// BeginPaint and EndPaint must be called as a pair with the same WindowLayout, and only
		/// while handling a paint message.
		/// </summary>
		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr BeginPaint(IntPtr hWnd, ref WindowLayout ps);

		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern bool EndPaint(IntPtr hWnd, ref WindowLayout ps);

		/// <summary>
		/// Every DC obtained from GetDC or GetWindowDC has to be handed back through ReleaseDC with
		/// the same window handle.
		/// </summary>
		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr GetDC(IntPtr hWnd);

		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr GetWindowDC(IntPtr hWnd);

		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern Int32 ReleaseDC(IntPtr hWnd, IntPtr hDC);

		[DllImport("User32.dll", CharSet = CharSet.Auto, EntryPoint = "ShowWindow")]
		private static extern Int32 ShowWindowNative(IntPtr hWnd, Int32 cmdShow);

		/// <summary>
		/// Without Win32 the window is hidden (0, SW_HIDE) or shown through its control; the result
		/// says whether it was visible. Showing a control activates its window, so 4
		/// (SW_SHOWNOACTIVATE) and 8 (SW_SHOWNA) go through Mono's own window layer, which can
		/// show a window and leave the focus where it is, as a popup must; its child controls are
		/// made then, as the window's first showing makes them.
		/// </summary>
		public static Int32 ShowWindow(IntPtr hWnd, Int32 cmdShow)
		{
			if (IsWin32)
				return ShowWindowNative(hWnd, cmdShow);
			Control control = Control.FromHandle(hWnd);
			if (control == null)
				return 0;
			bool wasVisible = control.Visible;
			MethodInfo setVisible = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI")?.GetMethod("SetVisible", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
			FieldInfo visibleState = typeof(Control).GetField("is_visible", BindingFlags.Instance | BindingFlags.NonPublic);
			if ((cmdShow == 4 || cmdShow == 8) && setVisible != null && visibleState != null)
			{
				setVisible.Invoke(null, new object[] { hWnd, true, false });
				visibleState.SetValue(control, true);
				control.CreateControl();
				control.Invalidate();
			}
			else
			{
				control.Visible = cmdShow != 0;
			}
			return wasVisible ? 1 : 0;
		}

		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern Boolean MoveWindow(IntPtr hWnd, Int32 x, Int32 y, Int32 width, Int32 height, Boolean repaint);

		[DllImport("User32.dll", CharSet = CharSet.Auto, EntryPoint = "SetWindowPos")]
		private static extern Int32 SetWindowPosNative(IntPtr hWnd, IntPtr hWndAfter, Int32 X, Int32 Y, Int32 Width, Int32 Height, UInt32 flags);

		/// <summary>
		/// Without Win32 (Mono's user32 stub does nothing) the window's control is placed and
		/// sized unless SWP_NOMOVE (2) or SWP_NOSIZE (1) say otherwise; a form goes topmost for
		/// HWND_TOPMOST (-1) and back for HWND_NOTOPMOST (-2); SWP_SHOWWINDOW (0x40) and
		/// SWP_HIDEWINDOW (0x80) show and hide it, SWP_NOACTIVATE (0x10) showing it as SW_SHOWNA does.
		/// </summary>
		public static Int32 SetWindowPos(IntPtr hWnd, IntPtr hWndAfter, Int32 X, Int32 Y, Int32 Width, Int32 Height, UInt32 flags)
		{
			if (IsWin32)
				return SetWindowPosNative(hWnd, hWndAfter, X, Y, Width, Height, flags);
			Control control = Control.FromHandle(hWnd);
			if (control == null)
				return 0;
			if ((flags & 2) == 0)
				control.Location = new Point(X, Y);
			if ((flags & 1) == 0)
				control.Size = new Size(Width, Height);
			Form form = control as Form;
			if (form != null && (flags & 4) == 0 && (hWndAfter == new IntPtr(-1) || hWndAfter == new IntPtr(-2)))
				form.TopMost = hWndAfter == new IntPtr(-1);
			if ((flags & 0x40) != 0)
				ShowWindow(hWnd, (flags & 0x10) != 0 ? 8 : 5);
			if ((flags & 0x80) != 0)
				control.Visible = false;
			return 1;
		}

		/// <summary>
		/// All ref structs are read by the native call during the call only; crKey and dwFlags are
		/// passed through as given.
		/// </summary>
		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern Boolean UpdateLayeredWindow(IntPtr hwnd, IntPtr hdcDst, ref Dimensions pptDst, ref OffsetPair psize, IntPtr hdcSrc, ref Dimensions pprSrc, Int32 crKey, ref PackedColor pblend, Int32 dwFlags);

		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern Boolean GetWindowRect(IntPtr hWnd, ref IntRect rect);

		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern Boolean ClientToScreen(IntPtr hWnd, ref Dimensions pt);

		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern Boolean ScreenToClient(IntPtr hWnd, ref Dimensions pt);

		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern Boolean TrackMouseEvent(ref ShellHookData tme);

		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern Boolean SetWindowRgn(IntPtr hWnd, IntPtr hRgn, Boolean redraw);

		/// <summary>
		/// The high bit of the returned value is set while the key is down; the low bit carries the
		/// toggle state.
		/// </summary>
		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern UInt16 GetKeyState(Int32 virtKey);

		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr GetParent(IntPtr hWnd);

		/// <summary>
		/// Despite the parameter name, the native DrawFocusRect expects a device context here, not
		/// a window handle.
		/// </summary>
		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern Boolean DrawFocusRect(IntPtr hWnd, ref IntRect rect);

		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern Boolean DrawFrameControl(IntPtr hdc, ref IntRect lprc, UInt32 uType, UInt32 uState);

		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern Boolean HideCaret(IntPtr hWnd);

		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern Boolean ShowCaret(IntPtr hWnd);

		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern Boolean DrawEdge(IntPtr hdc, ref IntRect qrc, UInt32 edge, UInt32 grfFlags);

		/// <summary>
		/// Win32 is there only on Windows. Under Mono on Linux user32 is a handful of stubs and
		/// dwmapi is missing, so the members below fall back to what plain managed WinForms does
		/// there: no desktop composition and no system menu; mouse hooks run as message filters of
		/// the thread's message loop; messages to the program's own windows go to their WndProc.
		/// </summary>
		private static readonly bool IsWin32 = Environment.OSVersion.Platform == PlatformID.Win32NT;

		public const int WM_MOUSEWHEEL = 0x020A;

		public const int WM_NCLBUTTONDOWN = 0xA1;

		public const int GWL_STYLE = -16;

		public const int CS_DROPSHADOW = 0x20000;

		/// <summary>
		/// Non-client hit-test codes (HT*): AdvancedForm sends them with WM_NCLBUTTONDOWN to start
		/// the native move or size loop, so the values are the system's.
		/// </summary>
		public enum MouseAction
		{
			None = 0,
			Nowhere = None,
			Caption = 2,
			Left = 10,
			Right = 11,
			Top = 12,
			TopLeft = 13,
			TopRight = 14,
			Bottom = 15,
			BottomLeft = 16,
			BottomRight = 17
		}

		public delegate int HookProcedure(int nCode, IntPtr wParam, IntPtr lParam);

		/// <summary>
		/// MOUSEHOOKSTRUCT: the cursor in screen coordinates and the window that gets the message.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct MouseHookStruct
		{
			public Point Pt;
			public IntPtr Hwnd;
			public int HitTestCode;
			public IntPtr ExtraInfo;
		}

		/// <summary>
		/// SCROLLINFO; fMask 0x17 asks for range, page, position and track position.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct ScrollInfo
		{
			public int cbSize;
			public int fMask;
			public int nMin;
			public int nMax;
			public int nPage;
			public int nPos;
			public int nTrackPos;
		}

		/// <summary>
		/// MARGINS of DwmExtendFrameIntoClientArea.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct FrameExtents
		{
			public int LeftWidth;
			public int RightWidth;
			public int TopHeight;
			public int BottomHeight;
		}

		/// <summary>
		/// COPYDATASTRUCT of WM_COPYDATA.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct CopyDataStruct
		{
			public IntPtr dwData;
			public int cbData;
			public IntPtr lpData;
		}

		[DllImport("user32.dll", EntryPoint = "SetWindowsHookEx")]
		private static extern int SetWindowsHookExNative(int idHook, HookProcedure lpfn, IntPtr hMod, int dwThreadId);

		[DllImport("user32.dll", EntryPoint = "CallNextHookEx")]
		private static extern int CallNextHookExNative(int idHook, int nCode, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll", EntryPoint = "UnhookWindowsHookEx")]
		private static extern bool UnhookWindowsHookExNative(int idHook);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto, EntryPoint = "GetModuleHandle")]
		private static extern IntPtr GetModuleHandleNative(string moduleName);

		/// <summary>
		/// The handle of a loaded module (the module a low-level hook names); without Win32 there is
		/// none (IntPtr.Zero).
		/// </summary>
		public static IntPtr GetModuleHandle(string moduleName)
		{
			return IsWin32 ? GetModuleHandleNative(moduleName) : IntPtr.Zero;
		}

		/// <summary>
		/// Installs a hook for the calling thread; the caller keeps the delegate alive until it
		/// unhooks. Without Win32 a mouse hook (7, WH_MOUSE) or a low-level keyboard hook (13,
		/// WH_KEYBOARD_LL) is a filter of the thread's message loop that hands each mouse or key
		/// message to lpfn and drops it when lpfn returns non-zero; other hook types are not
		/// installed (0).
		/// </summary>
		public static int SetWindowsHookEx(int idHook, HookProcedure lpfn, IntPtr hMod, int dwThreadId)
		{
			if (IsWin32)
				return SetWindowsHookExNative(idHook, lpfn, hMod, dwThreadId);
			if ((idHook != 7 && idHook != 13) || lpfn == null)
				return 0;
			IMessageFilter filter = idHook == 7 ? (IMessageFilter)new MouseHookFilter(lpfn) : new KeyboardHookFilter(lpfn);
			Application.AddMessageFilter(filter);
			mouseHookFilters[++lastHookId] = filter;
			return lastHookId;
		}

		/// <summary>
		/// Without Win32 there is no further hook in the chain, so 0 lets the message through.
		/// </summary>
		public static int CallNextHookEx(int idHook, int nCode, IntPtr wParam, IntPtr lParam)
		{
			return IsWin32 ? CallNextHookExNative(idHook, nCode, wParam, lParam) : 0;
		}

		public static bool UnhookWindowsHookEx(int idHook)
		{
			if (IsWin32)
				return UnhookWindowsHookExNative(idHook);
			if (!mouseHookFilters.TryGetValue(idHook, out IMessageFilter filter))
				return false;
			Application.RemoveMessageFilter(filter);
			mouseHookFilters.Remove(idHook);
			return true;
		}

		/// <summary>
		/// The managed thread id is the one a thread hook takes: on Windows it is the native id.
		/// </summary>
		public static int GetCurrentThreadId()
		{
#pragma warning disable 618
			return AppDomain.GetCurrentThreadId();
#pragma warning restore 618
		}

		[ThreadStatic]
		private static Dictionary<int, IMessageFilter> mouseHookFiltersOfThread;

		private static int lastHookId;

		private static Dictionary<int, IMessageFilter> mouseHookFilters
		{
			get { return mouseHookFiltersOfThread ?? (mouseHookFiltersOfThread = new Dictionary<int, IMessageFilter>()); }
		}

		/// <summary>
		/// A WH_MOUSE hook of the message loop: client mouse messages (0x200-0x20E) carry client
		/// coordinates, non-client ones (0xA0-0xAD) screen coordinates; the hook gets the screen
		/// point, as a native hook does.
		/// </summary>
		private sealed class MouseHookFilter : IMessageFilter
		{
			private readonly HookProcedure procedure;

			public MouseHookFilter(HookProcedure procedure)
			{
				this.procedure = procedure;
			}

			public bool PreFilterMessage(ref Message m)
			{
				bool client = m.Msg >= 0x200 && m.Msg <= 0x20E;
				if (!client && (m.Msg < 0xA0 || m.Msg > 0xAD))
					return false;
				int lParam = unchecked((int)m.LParam.ToInt64());
				Point point = new Point((short)(lParam & 0xFFFF), (short)((lParam >> 16) & 0xFFFF));
				if (client)
				{
					Control control = Control.FromHandle(m.HWnd);
					point = control != null ? control.PointToScreen(point) : Control.MousePosition;
				}
				MouseHookStruct data = new MouseHookStruct { Pt = point, Hwnd = m.HWnd };
				IntPtr pointer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MouseHookStruct)));
				try
				{
					Marshal.StructureToPtr(data, pointer, false);
					return procedure(0, new IntPtr(m.Msg), pointer) != 0;
				}
				finally
				{
					Marshal.FreeHGlobal(pointer);
				}
			}
		}

		/// <summary>
		/// A WH_KEYBOARD_LL hook of the message loop: key-down and key-up messages (0x100, 0x101,
		/// 0x104, 0x105) reach the hook with their virtual key first in its KBDLLHOOKSTRUCT, as a
		/// native low-level hook gets them.
		/// </summary>
		private sealed class KeyboardHookFilter : IMessageFilter
		{
			private readonly HookProcedure procedure;

			public KeyboardHookFilter(HookProcedure procedure)
			{
				this.procedure = procedure;
			}

			public bool PreFilterMessage(ref Message m)
			{
				if (m.Msg != 0x100 && m.Msg != 0x101 && m.Msg != 0x104 && m.Msg != 0x105)
					return false;
				IntPtr pointer = Marshal.AllocHGlobal(24);
				try
				{
					for (int offset = 0; offset < 24; offset += 4)
						Marshal.WriteInt32(pointer, offset, 0);
					Marshal.WriteInt32(pointer, unchecked((int)m.WParam.ToInt64()));
					return procedure(0, new IntPtr(m.Msg), pointer) != 0;
				}
				finally
				{
					Marshal.FreeHGlobal(pointer);
				}
			}
		}

		[DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "SendMessage")]
		private static extern IntPtr SendMessageNative(IntPtr hWnd, Int32 Msg, IntPtr wParam, IntPtr lParam);

		/// <summary>
		/// Without Win32 a message to one of the program's own windows goes straight to that
		/// control's WndProc, as SendMessage does within a process; other windows give 0.
		/// </summary>
		public static int SendMessage(IntPtr hWnd, Int32 Msg, IntPtr wParam, IntPtr lParam)
		{
			if (IsWin32)
				return unchecked((int)SendMessageNative(hWnd, Msg, wParam, lParam).ToInt64());
			Control control = Control.FromHandle(hWnd);
			if (control == null)
				return 0;
			object[] args = { Message.Create(hWnd, Msg, wParam, lParam) };
			typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, args);
			return unchecked((int)((Message)args[0]).Result.ToInt64());
		}

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern bool PostMessage(IntPtr hWnd, Int32 Msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "SendMessage")]
		private static extern IntPtr SendTextMessageNative(IntPtr hWnd, Int32 Msg, UInt32 wParam, string lParam);

		[DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "SetWindowText")]
		private static extern bool SetWindowTextNative(IntPtr hWnd, string text);

		[DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "FindWindowEx")]
		private static extern IntPtr FindWindowExNative(IntPtr hwndParent, IntPtr hwndChildAfter, string className, string windowName);

		/// <summary>
		/// A message whose lParam is a text (e.g. WM_SETTEXT to another program's window); without Win32
		/// there is no such window (0).
		/// </summary>
		public static int SendMessage(IntPtr hWnd, Int32 Msg, UInt32 wParam, string lParam)
		{
			return IsWin32 ? unchecked((int)SendTextMessageNative(hWnd, Msg, wParam, lParam).ToInt64()) : 0;
		}

		/// <summary>The title of another program's window; without Win32 nothing is set (false).</summary>
		public static bool SetWindowText(IntPtr hWnd, string text)
		{
			return IsWin32 && SetWindowTextNative(hWnd, text);
		}

		/// <summary>A child window of another program's window by class and title; without Win32 none (IntPtr.Zero).</summary>
		public static IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string className, string windowName)
		{
			return IsWin32 ? FindWindowExNative(hwndParent, hwndChildAfter, className, windowName) : IntPtr.Zero;
		}

		/// <summary>
		/// The high word of a message parameter, e.g. the wheel delta of WM_MOUSEWHEEL.
		/// </summary>
		public static int HighWord(IntPtr value)
		{
			return (int)((value.ToInt64() >> 16) & 0xFFFF);
		}

		[DllImport("user32.dll", EntryPoint = "GetScrollInfo")]
		private static extern bool GetScrollInfoNative(IntPtr hwnd, int fnBar, ref ScrollInfo lpsi);

		/// <summary>
		/// Without Win32 the range, page and position come from the managed scroll bars of a
		/// scrollable control (fnBar 1 vertical, 0 horizontal); any other window gives false.
		/// </summary>
		public static bool GetScrollInfo(IntPtr hwnd, int fnBar, ref ScrollInfo lpsi)
		{
			if (IsWin32)
				return GetScrollInfoNative(hwnd, fnBar, ref lpsi);
			ScrollableControl control = Control.FromHandle(hwnd) as ScrollableControl;
			if (control == null)
				return false;
			ScrollProperties bar = fnBar == 1 ? (ScrollProperties)control.VerticalScroll : control.HorizontalScroll;
			lpsi.nMin = bar.Minimum;
			lpsi.nMax = bar.Maximum;
			lpsi.nPage = bar.LargeChange;
			lpsi.nPos = bar.Value;
			lpsi.nTrackPos = bar.Value;
			return true;
		}

		[DllImport("user32.dll")]
		public static extern int SetScrollInfo(HandleRef hwnd, int fnBar, ref ScrollInfo lpsi, bool fRedraw);

		[DllImport("dwmapi.dll")]
		public static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int attrValue, int attrSize);

		[DllImport("dwmapi.dll")]
		public static extern int DwmExtendFrameIntoClientArea(IntPtr hWnd, ref FrameExtents pMarInset);

		[DllImport("dwmapi.dll")]
		private static extern int DwmIsCompositionEnabled(out bool enabled);

		/// <summary>
		/// Desktop composition (Windows Vista and later, with DWM on); never without Win32.
		/// </summary>
		public static bool IsAeroEnabled
		{
			get
			{
				if (!IsWin32 || Environment.OSVersion.Version.Major < 6)
					return false;
				bool enabled;
				DwmIsCompositionEnabled(out enabled);
				return enabled;
			}
		}

		/// <summary>
		/// The panels' name for NoDropShadow.
		/// </summary>
		public static bool IsShadowDisabled
		{
			get { return NoDropShadow; }
		}

		/// <summary>
		/// The main window's name for IsAeroEnabled.
		/// </summary>
		public static bool HasAeroSupport
		{
			get { return IsAeroEnabled; }
		}

		/// <summary>
		/// A borderless window can keep the system frame's shadow only through DWM.
		/// </summary>
		public static bool ExtendFrameIntoClientAreaSupported
		{
			get { return IsAeroEnabled; }
		}

		/// <summary>
		/// Popups ask for CS_DROPSHADOW only where the system draws window shadows.
		/// </summary>
		public static bool NoDropShadow
		{
			get { return !SystemInformation.IsDropShadowEnabled; }
		}

		[DllImport("user32.dll", EntryPoint = "GetSystemMenu")]
		private static extern IntPtr GetSystemMenuNative(IntPtr hWnd, bool bRevert);

		/// <summary>
		/// Without Win32 a window has no system menu (IntPtr.Zero).
		/// </summary>
		public static IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert)
		{
			return IsWin32 ? GetSystemMenuNative(hWnd, bRevert) : IntPtr.Zero;
		}

		/// <summary>
		/// Enables (0, MF_ENABLED) or greys (2, MF_DISABLED) a system-menu command; it is the
		/// system's EnableMenuItem.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "EnableMenuItem")]
		public static extern bool SetMenuDefaultItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);

		[DllImport("user32.dll", EntryPoint = "TrackPopupMenuEx")]
		private static extern uint TrackPopupMenuNative(IntPtr hMenu, uint uFlags, int x, int y, IntPtr hWnd, IntPtr lptpm);

		/// <summary>
		/// Shows a menu and, with 0x100 (TPM_RETURNCMD), returns the chosen command; without a
		/// menu (no Win32) it is dismissed at once (0).
		/// </summary>
		public static uint TrackPopupMenu(IntPtr hMenu, uint uFlags, int x, int y, IntPtr hWnd, IntPtr lptpm)
		{
			return IsWin32 && hMenu != IntPtr.Zero ? TrackPopupMenuNative(hMenu, uFlags, x, y, hWnd, lptpm) : 0;
		}

		[DllImport("gdi32.dll")]
		public static extern uint GetPixel(IntPtr hdc, int nXPos, int nYPos);

		/// <summary>
		/// Whether the control is shown: it and all its parents are visible.
		/// </summary>
		public static bool IsControlVisible(Control control)
		{
			return control != null && control.Visible;
		}

		/// <summary>
		/// While a spin button repeats, the edit box hides its caret so it does not blink between
		/// the fast updates; without Win32 there is no native caret to hide.
		/// </summary>
		public static void TextBoxSetUpdateState(IntPtr hWnd)
		{
			if (IsWin32)
				HideCaret(hWnd);
		}

		public static void TextBoxResetUpdateState(IntPtr hWnd)
		{
			if (IsWin32)
				ShowCaret(hWnd);
		}
	}
}
