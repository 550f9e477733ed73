namespace RssManagement
{
	/// <summary>
	/// The software updater (UpdateChecker, the stand-in for the broker's update service) under the name the main
	/// window loads its check interval by (program.ini "update_time").
	/// </summary>
	public static class RssUpdater
	{
		public static int updateInterval
		{
			get { return UpdateChecker.CheckInterval; }
			set { UpdateChecker.CheckInterval = value; }
		}
	}
}
