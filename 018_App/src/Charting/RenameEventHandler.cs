/*
 * Callback type taking two strings, s and s2.
 */
namespace Charting
{
	public delegate void RenameEventHandler(string s, string s2);
}
