/*
 * Drawable item: paints a rectangle for hover, press and edit states; resets, clones, gives a key.
 */
using System.Drawing;

namespace Rendering
{
    public interface IPaintable
    {
        bool IsActive { get; }

        void Draw( Graphics g, Rectangle rect, bool mouseHover, bool mousePressed, bool editMode );

        void Reset();

        string GetKey();

        IPaintable Clone();
    }
}
