namespace Screens
{
	/// <summary>
	/// An account field the info bar's account group can show: its key (as the account details panel names it)
	/// and its place among the fields of its group.
	/// </summary>
	internal class AccountFieldInfo
	{
		public string Key;

		public int Order;
	}
}
