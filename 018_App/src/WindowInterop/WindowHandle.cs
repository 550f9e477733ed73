/*
 * Wraps a Win32 window handle and reads its title, class name, state, bounds and style bits
 * through user32 calls, querying the window afresh on every access. The Minimized and Maximized
 * setters and Activate send WM_SYSCOMMAND messages through SendMessage, which waits until the
 * window's thread handles them. Return values of the native calls are not checked, so a stale
 * handle gives empty strings, a zero rectangle or false. Equality and hash code depend only on the
 * handle value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;

namespace WindowInterop
{
    public class WindowHandle
    {
        private readonly IntPtr handle = IntPtr.Zero;

        public WindowHandle(IntPtr hWnd)
        {
            handle = hWnd;
        }

        /// <summary>
        /// Sequential layout with 32-bit fields matches the Win32 RECT that GetWindowRect fills.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct WindowRect
        {
            public Int32 Left;

            public Int32 Top;

            public Int32 Right;

            public Int32 Bottom;
        }

        /// <summary>
        /// Sequential layout keeps fields in the order the native call reads them; Size must hold
        /// the struct's byte size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct FlashWindowInfo
        {
            public Int32 Size;

            public IntPtr Window;

            public Int32 Flags;

            public Int32 Count;

            public Int32 Timeout;
        }

        /// <summary>
        /// The constants are the Win32 values of the names they carry, such as WM_SYSCOMMAND 0x0112
        /// and SC_MINIMIZE 0xF020. FlashwAll is Caption|Tray.
        /// </summary>
        private class NativeMethods
        {
            public const Int32 WmCommand = 273;

            public const Int32 WmSysCommand = 274;

            public const Int32 ScRestore = 61728;

            public const Int32 ScClose = 61536;

            public const Int32 ScMaximize = 61488;

            public const Int32 ScMinimize = 61472;

            public const Int32 GwlStyle = -16;

            public const Int32 GwlExStyle = -20;

            public const Int32 FlashwStop = 0;

            public const Int32 FlashwCaption = 1;

            public const Int32 FlashwTray = 2;

            public const Int32 FlashwAll = 3;

            public const Int32 FlashwTimer = 4;

            public const Int32 FlashwTimerNoFg = 12;

            [DllImport("user32", EntryPoint = "IsWindowVisible")]
            public static extern Int32 IsWindowVisible(IntPtr hWnd);

            [DllImport("user32", EntryPoint = "GetWindowText", CharSet = CharSet.Auto)]
            public static extern Int32 GetWindowText(IntPtr hWnd, StringBuilder lpString, Int32 cch);

            [DllImport("user32", EntryPoint = "GetWindowTextLength", CharSet = CharSet.Auto)]
            public static extern Int32 GetWindowTextLength(IntPtr hWnd);

            [DllImport("user32", EntryPoint = "BringWindowToTop")]
            public static extern Int32 BringWindowToTop(IntPtr hWnd);

            [DllImport("user32", EntryPoint = "SetForegroundWindow")]
            public static extern Int32 SetForegroundWindow(IntPtr hWnd);

            [DllImport("user32", EntryPoint = "IsIconic")]
            public static extern Int32 IsIconic(IntPtr hWnd);

            [DllImport("user32", EntryPoint = "IsZoomed")]
            public static extern Int32 IsZoomed(IntPtr hwnd);

            [DllImport("user32", EntryPoint = "GetClassName", CharSet = CharSet.Auto)]
            public static extern Int32 GetClassName(IntPtr hWnd, StringBuilder lpClassName, Int32 nMaxCount);

            [DllImport("user32", EntryPoint = "FlashWindow")]
            public static extern Int32 FlashWindow(IntPtr hWnd, ref FlashWindowInfo pwfi);

            [DllImport("user32", EntryPoint = "GetWindowRect")]
            public static extern Int32 GetWindowRect(IntPtr hWnd, ref WindowRect lpRect);

            [DllImport("user32", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
            public static extern Int32 SendMessage(IntPtr hWnd, Int32 wMsg, IntPtr wParam, IntPtr lParam);

            /// <summary>
            /// Returned as unsigned so the high style bits survive the cast to the flag enums.
            /// </summary>
            [DllImport("user32", EntryPoint = "GetWindowLong", CharSet = CharSet.Auto)]
            public static extern UInt32 GetWindowLong(IntPtr hwnd, Int32 nIndex);
        }

        public override int GetHashCode() => (Int32)handle;

        public IntPtr Handle
        {
            get => handle;
        }

        // <summary>
        // Returns window title
        // </summary>
        public string Title
        {
            get
            {
                // A fixed 260-character buffer, so longer titles are cut to 259 characters plus
                // the terminator.
                StringBuilder sb = new StringBuilder(260, 260);
                NativeMethods.GetWindowText(handle, sb, sb.Capacity);
                return sb.ToString();
            }
        }

        public string ClassName
        {
            get
            {
                StringBuilder sb = new StringBuilder(260, 260);
                NativeMethods.GetClassName(handle, sb, sb.Capacity);
                return sb.ToString();
            }
        }

        public bool Minimized
        {
            set
            {
                // true always sends SC_MINIMIZE, while false restores only an iconic window and
                // does nothing to a normal or maximized one.
                if (value)
                {
                    NativeMethods.SendMessage(handle, NativeMethods.WmSysCommand, (IntPtr)NativeMethods.ScMinimize, IntPtr.Zero);
                }
                else if (Minimized)
                {
                    NativeMethods.SendMessage(handle, NativeMethods.WmSysCommand, (IntPtr)NativeMethods.ScRestore, IntPtr.Zero);
                }
            }

            get
            {
                return NativeMethods.IsIconic(handle) != 0 ? true : false;
            }
        }

        public bool Maximized
        {
            set
            {
                // false restores only when IsZoomed reports the window maximized.
                if (value)
                {
                    NativeMethods.SendMessage(handle, NativeMethods.WmSysCommand, (IntPtr)NativeMethods.ScMaximize, IntPtr.Zero);
                }
                else if (Maximized)
                {
                    NativeMethods.SendMessage(handle, NativeMethods.WmSysCommand, (IntPtr)NativeMethods.ScRestore, IntPtr.Zero);
                }
            }

            get
            {
                return (NativeMethods.IsZoomed(handle) != 0) ? true : false;
            }
        }

        public bool Visible
        {
            get
            {
                return NativeMethods.IsWindowVisible(handle) != 0 ? true : false;
            }
        }

        public Rectangle Bounds
        {
            get
            {
                // Screen coordinates; Left 100 and Right 900 give a width of 800. If the call
                // fails, rect stays zero.
                WindowRect rect = default(WindowRect);
                NativeMethods.GetWindowRect(handle, ref rect);
                return new Rectangle(rect.Left, rect.Top, rect.Right - rect.Left, rect.Bottom - rect.Top);
            }
        }

        public Point Location
        {
            get
            {
                Rectangle bounds = Bounds;
                return new Point(bounds.Left, bounds.Top);
            }
        }

        public Size Size
        {
            get
            {
                // Location and Size each make their own GetWindowRect call, so reading both can
                // reflect different moments.
                Rectangle bounds = Bounds;
                return new Size(bounds.Right - bounds.Left, bounds.Bottom - bounds.Top);
            }
        }

        public void Activate()
        {
            // Restoring first shows the window before it is raised. SetForegroundWindow can be
            // refused by Windows, and its result is ignored.
            if (Minimized)
            {
                NativeMethods.SendMessage(handle, NativeMethods.WmSysCommand, (IntPtr)NativeMethods.ScRestore, IntPtr.Zero);
            }

            NativeMethods.BringWindowToTop(handle);
            NativeMethods.SetForegroundWindow(handle);
        }

        /// <summary>
        /// Compares handle values only, matching GetHashCode.
        /// </summary>
        public override bool Equals(object obj) => obj is WindowHandle other && EqualityComparer<IntPtr>.Default.Equals(handle, other.handle);

        public ModuleFlags Style
        {
            // The raw GWL_STYLE bits are cast to ModuleFlags, and ExtendedStyle does the same for
            // GWL_EXSTYLE with OptionFlags.
            get => (ModuleFlags)NativeMethods.GetWindowLong(handle, NativeMethods.GwlStyle);
        }

        public OptionFlags ExtendedStyle
        {
            get => (OptionFlags)NativeMethods.GetWindowLong(handle, NativeMethods.GwlExStyle);
        }
    }
}
