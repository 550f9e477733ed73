using System;

namespace Positions
{
	/// <summary>
	/// How the depth table reads its instrument's book: Sorted when the route delivers the levels already sorted,
	/// Reset and New for instruments whose quotes come from separated sources. The table combines them per
	/// instrument and passes them to the book's GetEntries and to the level comparer.
	/// </summary>
	[Flags]
	public enum Level2Events
	{
		None = 0,
		Sorted = 1,
		Reset = 2,
		New = 4
	}
}
