namespace Workers
{
	/// <summary>
	/// The main window's delayed work, run from its one-second tick: when the tick is due (every
	/// ConsoleForm.CycleLength minutes after the start and then every hour, MainForm.IsPeriodicTick), the
	/// error reports collected meanwhile are sent (ErrorReporter.SendErrors, not forced).
	/// </summary>
	public static class DelayActionWorker
	{
		public static void RunTask(bool due)
		{
			if (due)
			{
				global::ErrorHandling.ErrorReporter.SendErrors(false);
			}
		}
	}
}
