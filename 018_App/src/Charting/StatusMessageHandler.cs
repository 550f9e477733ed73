/*
 * Callback type taking a sender object and a message string.
 */
namespace Charting
{
	public delegate void StatusMessageHandler(object sender, string s);
}
