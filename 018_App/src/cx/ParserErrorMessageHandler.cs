/*
 * Same signature as Trading.Editor.ErrorMessageHandler, but a separate type in cx.
 */
namespace cx
{
	public delegate void ErrorMessageHandler(int line, int col, string msg);
}
