using System.Drawing;

namespace MatrixControls
{
    /// <summary>
    /// The cells of a matrix, held in a rows x columns store. A subclass gives the cell size, the
    /// padding between cells and the cell that fills an empty slot.
    /// </summary>
    public abstract class MatrixBase
    {
        private readonly MatrixCell[,] cells;

        protected MatrixBase(MatrixCell[,] storage)
        {
            cells = storage;
        }

        protected abstract int HorizontalPadding { get; }

        protected abstract int VerticalPadding { get; }

        protected abstract Size CellSize { get; }

        public abstract MatrixCell CreateEmptyCell();

        /// <summary>
        /// Reloads every cell's graphics from the current theme.
        /// </summary>
        public virtual void InitializeGraphics()
        {
            if (cells == null)
            {
                return;
            }
            foreach (MatrixCell cell in cells)
            {
                cell?.InitializeGraphics();
            }
        }
    }
}
