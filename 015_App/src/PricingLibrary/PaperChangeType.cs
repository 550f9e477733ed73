namespace PricingLibrary
{
	/// <summary>
	/// What an edit of a chain row's quantity did to its paper: nothing, a new paper, a changed
	/// amount or side, or the paper taken away (quantity 0).
	/// </summary>
	public enum PaperChangeType
	{
		None,
		Added,
		Modified,
		Removed
	}
}
