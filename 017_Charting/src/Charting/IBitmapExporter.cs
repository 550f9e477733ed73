/*
 * Declares IBitmapExporter, whose ToBitmap returns a Bitmap for a requested Size.
 */
using System.Drawing;

namespace Charting
{
    public interface IBitmapExporter
    {
        Bitmap ToBitmap(Size desiredSize);
    }
}
