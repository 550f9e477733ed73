namespace OrderEntry2
{
	/// <summary>
	/// A synthetic instrument (priced from others, not traded itself): the info block shows no risk rows for it.
	/// No instrument of the session's caches is synthetic.
	/// </summary>
	public abstract class SynthInstrument
	{
	}
}
