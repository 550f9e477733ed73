/*
 * Callback type with no parameters and no result.
 */
namespace Charting
{
	public delegate void NotifyHandler();
}
