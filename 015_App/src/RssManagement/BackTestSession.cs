namespace RssManagement
{
	/// <summary>
	/// The script builder's run (back-test or debugging, BuilderManager's runner) as the main window sees
	/// it when the program closes: whether it runs, stopping it, and closing it (the runner stops and
	/// forgets its module, results and progress).
	/// </summary>
	internal class BackTestSession
	{
		private readonly Optimization.ScriptRunner runner;

		public BackTestSession(Optimization.ScriptRunner runner)
		{
			this.runner = runner;
		}

		public bool IsRunning
		{
			get { return runner.IsRunning; }
		}

		public void Stop()
		{
			runner.Stop();
		}

		public void Close()
		{
			runner.Reset();
		}

		/// <summary>The builder's strategies are written out with the workspace (the trading data manager's file of them).</summary>
		public void SaveState()
		{
			global::Charting.UserSession.Current.Manager?.SaveStrategies();
		}
	}
}
