/*
 * Internal contract for types that paint an image onto a given Graphics.
 */
using System.Drawing;

namespace AdvancedControls
{
    internal interface IImageDrawer
    {
        void DrawImage( Graphics graphics );
    }
}
