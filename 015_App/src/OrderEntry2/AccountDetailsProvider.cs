namespace OrderEntry2
{
	/// <summary>
	/// Where the account-details renderer reads a value by its key: the value as shown (formatted)
	/// and the raw value (a number, or a coloured value whose colour tells up/down).
	/// </summary>
	public interface AccountDetailsProvider
	{
		string GetFormattedValue(string key);

		object GetValue(string key);
	}
}
