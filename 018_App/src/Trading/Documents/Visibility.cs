/*
 * Access levels Public 0, Internal 1, Protected 2 and Private 3.
 */
namespace Trading.Documents
{
	public enum Visibility
	{
		Public,
		Internal,
		Protected,
		Private
	}
}
