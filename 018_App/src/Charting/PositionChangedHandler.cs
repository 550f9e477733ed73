/*
 * Callback type taking two integer arguments, i1 and im.
 */
namespace Charting
{
	public delegate void PositionChangedHandler(int i1, int im);
}
