/*
 * Returns the bar-snapping behaviour when snapping is on and the no-op behaviour otherwise.
 */
namespace Charting
{
	public class SnapBehaviorFactory
	{
		public static SnapBehavior Create(bool useSnap)
		{
			if (useSnap)
			{
				return new SnapToCashItemBehavior();
			}

			return new NoSnapBehavior();
		}
	}
}
