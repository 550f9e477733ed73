using System;

namespace App.Panels
{
	/// <summary>
	/// Stand-in for the RSS panel's busy indicator: it keeps whether a forced feed load is under way (started
	/// before the load, ended when the feeds have been shown); it draws nothing.
	/// </summary>
	public class BackgroundProcessor : IDisposable
	{
		private volatile bool busy;

		/// <summary>A load has started.</summary>
		public void Start()
		{
			busy = true;
		}

		/// <summary>The load has ended.</summary>
		public void Stop()
		{
			busy = false;
		}

		public void Dispose()
		{
			busy = false;
		}
	}
}
