/*
 * Holds where two lines of label text go and in which font: a primary and a secondary bounding
 * rectangle, each paired with its font. The properties are plain storage without checks, and the
 * fonts are kept by reference and neither created nor disposed here.
 */
using System.Drawing;

namespace Rendering
{
    internal class LabelLayout
    {
        private RectangleF primaryBounds;
        private RectangleF secondaryBounds;
        private Font primaryFont;
        private Font secondaryFont;
        public RectangleF PrimaryBounds
        {
            get
            {
                return primaryBounds;
            }
            set
            {
                primaryBounds = value;
            }
        }
        public RectangleF SecondaryBounds
        {
            get
            {
                return secondaryBounds;
            }
            set
            {
                secondaryBounds = value;
            }
        }
        public Font PrimaryFont
        {
            get
            {
                return primaryFont;
            }
            set
            {
                primaryFont = value;
            }
        }
        public Font SecondaryFont
        {
            get
            {
                return secondaryFont;
            }
            set
            {
                secondaryFont = value;
            }
        }
    }
}
