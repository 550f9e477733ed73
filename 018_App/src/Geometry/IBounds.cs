/*
 * Contract of an object with a read-only decimal scale and a settable float rectangle.
 */
using System.Drawing;

namespace Geometry
{
    internal interface IBounds
    {
        decimal Scale { get; }
        RectangleF Area { get; set; }
    }
}
