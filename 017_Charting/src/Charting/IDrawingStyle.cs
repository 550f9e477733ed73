/*
 * Declares IDrawingStyle, with readable and writable visibility, width, integer style, line color,
 * depth and locked properties.
 */
using System.Drawing;

    namespace Charting
    {
        public interface IDrawingStyle
        {
            bool IsVisible { get; set; }

            int Width { get; set; }

            int Style { get; set; }

            Color LineColor { get; set; }

            int Depth { get; set; }

            bool IsLocked { get; set; }
        }
    }
