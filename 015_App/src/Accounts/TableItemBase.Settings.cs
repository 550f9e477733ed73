namespace Accounts
{
	public partial class TableItemBase
	{
		/// <summary>
		/// Rows built with the session settings under their Core2 name: the settings object is always the last class
		/// of the SessionSettings line (Charting.AppContext.GetSettings), so it is the Session.SessionSettings the row keeps.
		/// </summary>
		public TableItemBase(Core2.SessionSettings sessionSettings)
			: this((SessionSettings)sessionSettings)
		{
		}
	}
}
