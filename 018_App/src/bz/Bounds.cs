/*
 * Mutable struct of edge, size and depth doubles; Width and Height are stored separately, not
 * computed from the edges.
 */
namespace bz
{
	public struct Bounds
	{
		public double Left;
				
		public double Top;

		public double Right;

		public double Bottom;

		public double Width;

		public double Height;

		public double Depth;
	}
}
