/*
 * Callback receiving a line, a column and an integer n.
 */
namespace Trading.Editor
{
	public delegate void ErrorPositionHandler(int line, int col, int n);
}
