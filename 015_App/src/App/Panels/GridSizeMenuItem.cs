using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.Panels
{
    /// <summary>
    /// The grid-size picker of the grid panel's menu: a small field of cells; the cells up to the one under the
    /// mouse light up, and a click on it chooses that many rows and columns.
    /// </summary>
    public class GridSizeMenuItem : ToolStripControlHost
    {
        public GridSizeMenuItem()
            : base(new GridSizePicker())
        {
            AutoSize = false;
            Size = Control.Size;
        }

        private GridSizePicker Picker
        {
            get { return (GridSizePicker)Control; }
        }

        /// <summary>The size chosen last (the grid panel also writes the restored size into it).</summary>
        public GridSize GetSelectedSize()
        {
            return Picker.SelectedSize;
        }

        /// <summary>Runs the handler when a size is chosen.</summary>
        public void AddCellClickHandler(EventHandler handler)
        {
            Picker.CellClick += handler;
        }

        /// <summary>A number of rows and columns.</summary>
        public class GridSize
        {
            public int Rows { get; set; } = 2;

            public int Columns { get; set; } = 2;
        }

        private class GridSizePicker : Control
        {
            private const int CellCount = 4;
            private const int CellSize = 18;
            private const int Gap = 3;
            private Point hovered = new Point(-1, -1);

            public GridSizePicker()
            {
                SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
                Size = new Size(Gap + CellCount * (CellSize + Gap), Gap + CellCount * (CellSize + Gap));
            }

            public event EventHandler CellClick;

            public GridSize SelectedSize { get; } = new GridSize();

            protected override void OnMouseMove(MouseEventArgs e)
            {
                base.OnMouseMove(e);
                Point cell = new Point(Math.Min(CellCount - 1, e.X / (CellSize + Gap)), Math.Min(CellCount - 1, e.Y / (CellSize + Gap)));
                if (cell != hovered)
                {
                    hovered = cell;
                    Invalidate();
                }
            }

            protected override void OnMouseLeave(EventArgs e)
            {
                base.OnMouseLeave(e);
                hovered = new Point(-1, -1);
                Invalidate();
            }

            protected override void OnMouseClick(MouseEventArgs e)
            {
                base.OnMouseClick(e);
                if (hovered.X < 0)
                {
                    return;
                }
                SelectedSize.Columns = hovered.X + 1;
                SelectedSize.Rows = hovered.Y + 1;
                CellClick?.Invoke(this, EventArgs.Empty);
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                Point marked = hovered.X >= 0 ? hovered : new Point(SelectedSize.Columns - 1, SelectedSize.Rows - 1);
                for (int row = 0; row < CellCount; row++)
                {
                    for (int column = 0; column < CellCount; column++)
                    {
                        Rectangle cell = new Rectangle(Gap + column * (CellSize + Gap), Gap + row * (CellSize + Gap), CellSize, CellSize);
                        bool on = row <= marked.Y && column <= marked.X;
                        using (Brush brush = new SolidBrush(on ? SystemColors.Highlight : SystemColors.ControlLight))
                        {
                            e.Graphics.FillRectangle(brush, cell);
                        }
                        e.Graphics.DrawRectangle(SystemPens.ControlDark, cell);
                    }
                }
            }
        }
    }
}
