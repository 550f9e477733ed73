using System.Drawing;

namespace Core2
{
    /// <summary>Draws a control's content on the given Graphics.</summary>
    public delegate void PaintHandler(Graphics graphics);
}
