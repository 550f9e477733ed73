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
		Field6
	}
}
