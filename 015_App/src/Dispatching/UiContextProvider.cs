using System;
using System.Windows.Forms;
using com.TalnoNor.Trading.util;

namespace Dispatching
{
	/// <summary>
	/// The program's main UI thread, reached through its main window. In multi-monitor mode (Utils.IsMultiMonitor)
	/// windows may run on threads of their own; a call made on such a thread is handed to the main thread.
	/// </summary>
	public class UiContextProvider
	{
		private readonly Control mainControl;

		public UiContextProvider(Control mainControl)
		{
			this.mainControl = mainControl;
		}

		/// <summary>True in multi-monitor mode when the caller is not on the main UI thread.</summary>
		public bool IsInMultiMonitorMode()
		{
			return Utils.IsMultiMonitor && mainControl.IsHandleCreated && mainControl.InvokeRequired;
		}

		/// <summary>Runs the method on the main UI thread without waiting for it.</summary>
		public void InvokeInMainThread(Delegate method, params object[] args)
		{
			mainControl.BeginInvoke(method, args);
		}

		/// <summary>The caller is not on the main UI thread (a window must be made there).</summary>
		public bool InvokeRequired()
		{
			return mainControl.IsHandleCreated && mainControl.InvokeRequired;
		}

		/// <summary>Runs the method on the main UI thread and waits for its result.</summary>
		public object Invoke(Delegate method, params object[] args)
		{
			return mainControl.Invoke(method, args);
		}
	}
}
