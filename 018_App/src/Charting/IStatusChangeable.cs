/*
 * Accepts a TextContainer as the new status.
 */
namespace Charting
{
	public interface IStatusChangeable
	{
		void ChangeStatus(TextContainer status);
	}
}
