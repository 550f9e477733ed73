/*
 * Panel orientation, with Horizontal as 0 and Vertical as 1.
 */
namespace Charting
{
	public enum PanelLayout
	{
		Horizontal = 0,
		Vertical
	}
}
