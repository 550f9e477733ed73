namespace Data2
{
	/// <summary>How a symbol lookup orders the instruments it lists: by their symbol.</summary>
	public enum InstrumentSortType
	{
		BySymbol
	}
}
