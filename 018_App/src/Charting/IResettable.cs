/*
 * A single parameterless Reset method with no result.
 */
namespace Charting
{
	public interface IResettable
	{
		void Reset();
	}
}
