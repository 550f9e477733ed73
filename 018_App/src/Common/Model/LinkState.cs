/*
 * Unlinked is 0 and the default value; Linked is 1.
 */
namespace Common.Model
{
	public enum LinkState
	{
		Unlinked = 0,
		Linked
	}
}
