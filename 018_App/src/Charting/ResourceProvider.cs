namespace Charting
{
	/// <summary>
	/// An interface despite the name; Localize maps a resource name to text.
	/// </summary>
	public interface ResourceProvider
	{
		string Localize(string name);

		/// <summary>
		/// The same text under the name the margin texts ask for it.
		/// </summary>
		string GetString(string name);
	}
}
