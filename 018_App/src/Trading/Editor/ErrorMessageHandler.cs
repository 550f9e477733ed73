/*
 * Callback receiving a line, a column and message text.
 */
namespace Trading.Editor
{
	public delegate void ErrorMessageHandler(int line, int col, string msg);
}
