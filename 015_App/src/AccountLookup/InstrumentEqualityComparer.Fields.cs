namespace AccountLookup
{
	partial class InstrumentEqualityComparer
	{
		private static InstrumentEqualityComparer _default;
	}
}
