/*
 * Alignment choices: None is 0, then Left through Bottom take 1 to 5.
 */
namespace cd
{
	public enum AlignMode
	{
		None = 0,
		Left,
		Center,
		Right,
		Top,
		Bottom
	}
}
