namespace Charting
{
	/// <summary>
	/// The report store of the session's connection (its data cache's), as the panels reach it; null
	/// while there is no data cache.
	/// </summary>
	public partial class UserSession
	{
		public Reports.ReportCache GetReportManager()
		{
			return this.DCache?.GetReportManager();
		}
	}
}
