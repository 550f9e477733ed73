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
		// The names the log calls use. The kinds of entries are distinct values, in the order of
		// the type names an event-log file stores (EventLogger.EventTypeNames: None, Information,
		// Exception, Trading, System, Comment, Updater); the severities share them.
		None = Field0,
		Info = Field1,
		Information = Field1,
		Print = Field1,
		Warning = Field1,
		Error = Field2,
		Exception = Field2,
		Mistake = Field2,
		UNKOWN_ERROR = Field2,
		Trading = Field3,
		Logic = Field3,
		System = Field4,
		Journal = Field4,
		Disconnect = Field4,
		// The terminal's own downloads (an idea's attachment).
		FileDownload = Field4,
		// The terminal's own browser panel.
		BROWSER = Field4,
		HIGH = Field5,
		Alert = Field5,
		Alerts = Field5,
		Updater = Field6
	}
}
