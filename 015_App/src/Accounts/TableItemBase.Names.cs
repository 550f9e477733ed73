using System.Collections.Generic;

namespace Accounts
{
	/// <summary>
	/// The names under which the table items reach the state their base keeps: the values and
	/// texts of the formula columns, the row that shows the item and the session settings.
	/// </summary>
	public partial class TableItemBase
	{
		public bool isShown { get { return Row != null && Row.IsShown; } set { if (Row != null) Row.IsShown = value; } }
	}
}
