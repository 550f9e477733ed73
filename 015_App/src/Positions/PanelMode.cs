namespace Positions
{
	/// <summary>
	/// What the asset balances panel's filter box matches the rows by: the account name, the user's e-mail or login,
	/// or the user group. The filter-type combo stores the mode as its int value (e-mail 1, login 2).
	/// </summary>
	public enum PanelMode
	{
		AccountName = 0,
		UserEmail = 1,
		UserLogin = 2,
		UserGroup = 3
	}
}
