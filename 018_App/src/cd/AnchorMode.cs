/*
 * Corner anchors numbered from TopLeft 0 through BottomRight 3.
 */
namespace cd
{
	public enum AnchorMode
	{
		TopLeft = 0,
		TopRight,
		BottomLeft,
		BottomRight
	}
}
