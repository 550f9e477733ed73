/*
 * Alert levels numbered None 0 through Critical 4, so larger values compare higher.
 */
namespace Charting
{
	public enum AlertLevel
	{
		None = 0,
		Info,
		Warning,
		Error,
		Critical
	}
}
