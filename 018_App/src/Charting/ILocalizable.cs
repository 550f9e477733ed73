/*
 * A single Localize call, with no arguments and no result.
 */
namespace Charting
{
	public interface ILocalizable
	{
		void Localize();
	}
}
