/*
 * Callback type taking a single string.
 */
namespace Charting
{
	public delegate void TextHandler(string s);
}
