using System.Collections.Generic;

namespace Accounts
{
	/// <summary>
	/// The names under which the table items reach the state their base keeps: the values and
	/// texts of the formula columns, the row that shows the item and the session settings.
	/// </summary>
	public partial class TableItemBase
	{
		protected Dictionary<int, object> customValues { get { return ExtraValues; } }
		protected Dictionary<int, object> dynamicValues { get { return ExtraValues; } }
		protected Dictionary<int, object> fColumnsObjects { get { return ExtraValues; } }
		protected Dictionary<int, object> extraColumnValues { get { return ExtraValues; } }
		protected Dictionary<int, object> aoid { get { return ExtraValues; } }

		protected Dictionary<int, string> customLabels { get { return ExtraLabels; } }
		protected Dictionary<int, string> columnLabelOrange { get { return ExtraLabels; } }
		protected Dictionary<int, string> fFieldsToShow { get { return ExtraLabels; } }
		protected Dictionary<int, string> aoie { get { return ExtraLabels; } }

		protected QuickTableControls.TableRow RowView { get { return Row; } }
		protected QuickTableControls.TableRow fTable { get { return Row; } }
		public QuickTableControls.TableRow OwnerRow { get { return Row; } }
		// The IPO calendar's rows read their row as tableItemTableInfo and set isShown (the row is shown: the table
		// row's IsShown, which it mirrors onto the item) from their exchange/day filter.
		public QuickTableControls.TableRow tableItemTableInfo { get { return Row; } }
		// The positions panel's button strip reads a position row's table row as tableItem (to write its profit cell).
		public QuickTableControls.TableRow tableItem { get { return Row; } }
		public bool isShown { get { return Row != null && Row.IsShown; } set { if (Row != null) Row.IsShown = value; } }
		protected QuickTableControls.TableRow OwnerTable { get { return Row; } }

		protected SessionSettings Calculations { get { return sessionSettings; } }
		protected SessionSettings calculations { get { return sessionSettings; } }
		protected SessionSettings aohw { get { return sessionSettings; } }
	}
}
