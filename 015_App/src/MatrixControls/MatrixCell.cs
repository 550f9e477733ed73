using System.Drawing;

namespace MatrixControls
{
    /// <summary>
    /// A cell of a matrix (a grid of fixed-size cells): it draws itself in the bounds it is given,
    /// and an empty cell stands for a free slot.
    /// </summary>
    public interface MatrixCell
    {
        bool IsEmpty { get; }

        void Draw(Graphics g, Rectangle rect, bool mouseHover, bool mousePressed, bool editMode);

        /// <summary>
        /// Reloads the brushes, pens and fonts from the current theme.
        /// </summary>
        void InitializeGraphics();

        string GetToolTipText();

        MatrixCell CloneCell();
    }
}
