/*
 * Same signature as Trading.Editor.ErrorPositionHandler, but a separate type in cx.
 */
namespace cx
{
	public delegate void ErrorPositionHandler(int line, int col, int n);
}
