namespace OrderTypes
{
	/// <summary>
	/// Values are implicit 0 to 6. Inserting a member renumbers every later one.
	/// </summary>
	public enum QuoteField2
	{
		Field0,
		Field1,
		Field2,
		Field3,
		Field4,
		Field5,
		Field6,
		// The names the log calls use: severity first, then the kinds of entries.
		None = Field0,
		Info = Field0,
		Information = Field0,
		Print = Field0,
		Warning = Field1,
		Error = Field2,
		Exception = Field2,
		Mistake = Field2,
		UNKOWN_ERROR = Field2,
		HIGH = Field3,
		Alert = Field3,
		Alerts = Field3,
		Trading = Field4,
		Logic = Field4,
		System = Field5,
		Updater = Field5,
		Journal = Field5,
		Disconnect = Field6
	}
}
