namespace AccountLookup
{
	partial class InstrumentComparer
	{
		private string _pattern;
	}
}
