namespace Accounts
{
	/// <summary>
	/// What the orders panel reads of an order row under other names: the table row that shows it (= Row, the
	/// row it selects on a double click) and whether that row has child rows (the expanded orders are collected
	/// from them).
	/// </summary>
	public partial class OrderTableModel
	{

		public bool HasChildren
		{
			get { return Row.HasChildren; }
		}
	}
}
