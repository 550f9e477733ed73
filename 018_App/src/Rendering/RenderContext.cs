/*
 * Carries what drawing one labelled cell needs: the primary and secondary text, the target
 * rectangle and the Graphics surface to draw on. All four are plain settable storage without
 * validation, and the Graphics is only referenced, never created or disposed here.
 */
using System.Drawing;

namespace Rendering
{
    internal class RenderContext
    {
        private string primaryText;
        private string secondaryText;
        private RectangleF bounds;
        private Graphics graphics;
        public string PrimaryText
        {
            get
            {
                return primaryText;
            }
            set
            {
                primaryText = value;
            }
        }
        public string SecondaryText
        {
            get
            {
                return secondaryText;
            }
            set
            {
                secondaryText = value;
            }
        }
        public RectangleF Bounds
        {
            get
            {
                return bounds;
            }
            set
            {
                bounds = value;
            }
        }
        public Graphics Graphics
        {
            get
            {
                return graphics;
            }
            set
            {
                graphics = value;
            }
        }
    }
}
