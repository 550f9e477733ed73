namespace Charting
{
	/// <summary>
	/// The report store of the session's connection (its data cache's), under the panels' names; null
	/// while there is no data cache.
	/// </summary>
	public partial class UserSession
	{
		public Reports.ReportCache GetReportManager()
		{
			return this.DCache?.GetReportManager();
		}

		public Reports.ReportCache Allowed()
		{
			return this.DCache?.GetReportManager();
		}
	}
}
