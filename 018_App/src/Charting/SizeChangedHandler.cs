/*
 * Callback type receiving a System.Drawing Size value.
 */
using System.Drawing;

namespace Charting
{
	public delegate void SizeChangedHandler(Size size);
}
