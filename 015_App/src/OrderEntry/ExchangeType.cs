namespace OrderEntry
{
	/// <summary>
	/// The kind of the terminal the session trades through: a client terminal, or a dealer's back / front office
	/// terminal (the order entry then lists the accounts without preselecting the default one).
	/// </summary>
	public enum ExchangeType
	{
		Client,
		BackOffice,
		FrontOffice
	}
}
