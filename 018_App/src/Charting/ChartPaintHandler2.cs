/*
 * Paint callback that receives the System.Drawing Graphics to draw on.
 */
using System.Drawing;

namespace Charting
{
	public delegate void ChartPaintHandler2(Graphics gr);
}
