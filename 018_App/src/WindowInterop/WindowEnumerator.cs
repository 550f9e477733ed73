using System;
using System.Runtime.InteropServices;

namespace WindowInterop
{
	/// <summary>
	/// Enumerates windows and collects their handles.
	/// </summary>
	public class WindowEnumerator
	{
		/// <summary>
		/// Contains all function from user32.dll which used for enumeratin all windows
		/// </summary>
		private class NativeMethods
		{
			/// <summary>
			/// Return value is nonzero on success; it is ignored here.
			/// </summary>
			[DllImport("user32", EntryPoint="EnumWindows")]
			public static extern int
				EnumWindows(WindowEnumerator.WindowEnumProc lpEnumFunc, int lParam);

			[DllImport("user32", EntryPoint = "EnumChildWindows")]
			public static extern int
				EnumChildWindows(IntPtr hWndParent, WindowEnumerator.WindowEnumProc lpEnumFunc, int lParam);
		}
		// delegate, which will be called each time when window was found by sistem function
		private delegate int WindowEnumProc(IntPtr hwnd, int lParam);

		private WindowList windows;
		public WindowList Windows
		{
			get
			{
				return windows;
			}
		}

		
	
		public void Enumerate()
		{
			// Each call replaces the list, so earlier results are dropped.
			windows = new WindowList();
			//set enumeration windows
			NativeMethods.EnumWindows(new WindowEnumerator.WindowEnumProc(EnumWindowCallback), 0);
		}

		public void Enumerate(IntPtr hWndParent)
		{
			windows = new WindowList();
			//set enumeration windows
			NativeMethods.EnumChildWindows(hWndParent, new WindowEnumerator.WindowEnumProc(EnumWindowCallback), 0);
		}

		private int EnumWindowCallback(IntPtr hWnd, int lParam) 
		{
			if ( OnWindowFound(hWnd))
				return 1;
			return 0;
		}

        /// <summary>
        /// Override and return false to stop enumeration after a given window.
        /// </summary>
        protected virtual bool OnWindowFound(IntPtr hWnd)
		{
			// this function will be called each time when window was found by sistem function
			windows.AddWindow(hWnd);
			return true;
		}

    }
}
