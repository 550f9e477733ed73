using RssManagement;

namespace Charting
{
	/// <summary>
	/// The terminal's settings files as the context names them.
	/// </summary>
	public partial class AppContext
	{
		/// <summary>
		/// The file name of the terminal's settings (program.ini; builder.ini for the tester), as the
		/// console names and exports it.
		/// </summary>
		public string GetIniFileName()
		{
			return TradeHistory.TradeApplication.Instance.ConfigFileName;
		}
	}
}
