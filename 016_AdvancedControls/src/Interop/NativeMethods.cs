using System;
using System.Runtime.InteropServices;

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
		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern Int32 GetWindowLong(IntPtr hWnd, int nIndex);

		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern Int32 GetCursorPos(ref Dimensions pos);

		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern Int32 SetWindowLong(IntPtr hWnd, int nIndex, int newLong);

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

		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern Int32 ShowWindow(IntPtr hWnd, Int32 cmdShow);

		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern Boolean MoveWindow(IntPtr hWnd, Int32 x, Int32 y, Int32 width, Int32 height, Boolean repaint);

		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern Int32 SetWindowPos(IntPtr hWnd, IntPtr hWndAfter, Int32 X, Int32 Y, Int32 Width, Int32 Height, UInt32 flags);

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
	}
}
