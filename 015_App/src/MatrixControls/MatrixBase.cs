using System;
using System.Drawing;

namespace MatrixControls
{
    /// <summary>
    /// The cells of a matrix, held in a rows x columns store, and the model the matrix control
    /// (Rendering.MatrixCellControl) draws and edits. A subclass gives the cell size, the padding
    /// between cells and the cell that fills an empty slot. The store grows by a column while a row
    /// is not at MaxColumn and has no free slot at its end, and a row can be put in or taken out
    /// between MinRows and MaxRows.
    /// </summary>
    public abstract class MatrixBase
    {
        private MatrixCell[,] cells;

        protected MatrixBase(MatrixCell[,] storage)
        {
            cells = storage;
        }

        protected abstract int HorizontalPadding { get; }

        protected abstract int VerticalPadding { get; }

        protected abstract Size CellSize { get; }

        public abstract MatrixCell CreateEmptyCell();

        /// <summary>Raised when the cells' place or size changed (the control resizes itself).</summary>
        public event Action CellsHaveBeenUpdatedEvent;

        /// <summary>Raised when the cells' content changed.</summary>
        public event Action ComponentsHaveBeenUpdatedEvent;

        public MatrixCell[,] Cells => cells;

        public MatrixCell this[int row, int column]
        {
            get { return cells[row, column]; }
            set { cells[row, column] = value; }
        }

        public int MaxColumn { get; set; }

        public int MaxRows { get; set; }

        public int MinRows { get; set; }

        private bool editMode;

        public bool EditMode
        {
            get { return editMode; }
            set
            {
                editMode = value;
                UpdateCells();
            }
        }

        public Size CellsSize => new Size(HorizontalPadding + cells.GetLength(1) * (CellSize.Width + HorizontalPadding),
            VerticalPadding + cells.GetLength(0) * (CellSize.Height + VerticalPadding));

        public Rectangle GetCellBounds(int row, int column)
        {
            return new Rectangle(HorizontalPadding + column * (CellSize.Width + HorizontalPadding),
                VerticalPadding + row * (CellSize.Height + VerticalPadding), CellSize.Width, CellSize.Height);
        }

        public bool FindCell(int x, int y, out int row, out int column)
        {
            for (row = 0; row < cells.GetLength(0); row++)
            {
                for (column = 0; column < cells.GetLength(1); column++)
                {
                    if (GetCellBounds(row, column).Contains(x, y))
                    {
                        return true;
                    }
                }
            }
            row = column = -1;
            return false;
        }

        /// <summary>
        /// The line between the row and the next one, in the middle of the padding below the row.
        /// </summary>
        public bool TryGetRowYPosition(int row, out int yPosition)
        {
            yPosition = GetCellBounds(row, 0).Bottom + VerticalPadding / 2;
            return row + 1 < cells.GetLength(0);
        }

        /// <summary>
        /// Puts an empty row in below the row, or takes the empty row below it out, within
        /// MinRows and MaxRows.
        /// </summary>
        public void ToggleSeparator(int row)
        {
            int rows = cells.GetLength(0);
            int columns = cells.GetLength(1);
            bool nextEmpty = row + 1 < rows;
            for (int j = 0; nextEmpty && j < columns; j++)
            {
                nextEmpty = cells[row + 1, j].IsEmpty;
            }
            int skip = nextEmpty && rows > Math.Max(MinRows, 1) ? row + 1 : -1;
            if (skip == -1 && rows >= MaxRows)
            {
                return;
            }
            MatrixCell[,] resized = new MatrixCell[skip == -1 ? rows + 1 : rows - 1, columns];
            for (int i = 0; i < resized.GetLength(0); i++)
            {
                int from = skip == -1 ? (i <= row ? i : i - 1) : (i < skip ? i : i + 1);
                for (int j = 0; j < columns; j++)
                {
                    resized[i, j] = skip == -1 && i == row + 1 ? CreateEmptyCell() : cells[from, j];
                }
            }
            cells = resized;
            UpdateCells();
        }

        /// <summary>
        /// The row's width up to its last entry; true when that is MaxColumn or more.
        /// </summary>
        public bool GetMaxX(int row, out int maxColumn)
        {
            maxColumn = 0;
            for (int j = 0; j < cells.GetLength(1); j++)
            {
                if (!cells[row, j].IsEmpty)
                {
                    maxColumn = j + 1;
                }
            }
            return maxColumn >= MaxColumn;
        }

        /// <summary>
        /// A row not at its widest keeps a free slot at its end: the store grows by a column when
        /// the row's last slot is taken.
        /// </summary>
        public void SetRowMaxXControl(int row, bool isMaxX)
        {
            int columns = cells.GetLength(1);
            if (isMaxX || columns >= MaxColumn || cells[row, columns - 1].IsEmpty)
            {
                return;
            }
            MatrixCell[,] resized = new MatrixCell[cells.GetLength(0), columns + 1];
            for (int i = 0; i < resized.GetLength(0); i++)
            {
                for (int j = 0; j <= columns; j++)
                {
                    resized[i, j] = j < columns ? cells[i, j] : CreateEmptyCell();
                }
            }
            cells = resized;
        }

        public void InitMaxValues()
        {
            for (int i = 0; i < cells.GetLength(0); i++)
            {
                int maxColumn;
                SetRowMaxXControl(i, GetMaxX(i, out maxColumn));
            }
        }

        public void UpdateCells()
        {
            CellsHaveBeenUpdatedEvent?.Invoke();
            ComponentsHaveBeenUpdatedEvent?.Invoke();
        }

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
