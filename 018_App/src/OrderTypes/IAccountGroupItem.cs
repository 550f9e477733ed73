namespace OrderTypes
{
	/// <summary>
	/// An entry of the account lists that stands for a group of accounts (AccountGroup).
	/// </summary>
	public interface IAccountGroupItem
	{
	}
}
