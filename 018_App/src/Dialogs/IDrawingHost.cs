/*
 * Host that runs delegates synchronously or asynchronously, reports IsInvoking, and creates
 * Graphics objects.
 */
using System;
using System.Drawing;

namespace Dialogs
{
	public interface IDrawingHost
	{
		bool IsInvoking
		{
			get;
		}

		IAsyncResult BeginInvoke(Delegate method, params object[] args);

		object Invoke(Delegate method, params object[] args);

		Graphics CreateGraphics();
	}
}
