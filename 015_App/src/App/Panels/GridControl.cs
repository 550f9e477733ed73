using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace App.Panels
{
    /// <summary>
    /// The area of a grid panel: its child panels laid out in rows and columns, with thin bars between them that
    /// the user drags to share the space differently, and one child shown over the whole area when it is
    /// maximized. The shares of the rows and columns are the grid's settings (saved with the panel's layout).
    /// </summary>
    public class GridControl : Control
    {
        private const int SplitterSize = 4;

        private readonly List<Control> cells = new List<Control>();
        private double[] rowShares = new double[0];
        private double[] columnShares = new double[0];
        private int rows;
        private int columns;
        private Control maximizedControl;
        private int dragRow = -1;
        private int dragColumn = -1;

        public GridControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        /// <summary>Lays the controls out in rows x columns (row by row); the grid's former children that are not among them leave it.</summary>
        public void SetDimension(int rowCount, int columnCount, Control[] controls)
        {
            SuspendLayout();
            try
            {
                foreach (Control old in cells.Where(c => !controls.Contains(c)).ToList())
                {
                    Controls.Remove(old);
                }
                cells.Clear();
                cells.AddRange(controls);
                foreach (Control control in controls)
                {
                    if (!Controls.Contains(control))
                    {
                        Controls.Add(control);
                    }
                    control.Visible = true;
                }
                if (rowCount != rows || columnCount != columns)
                {
                    rows = Math.Max(1, rowCount);
                    columns = Math.Max(1, columnCount);
                    rowShares = EvenShares(rows);
                    columnShares = EvenShares(columns);
                }
                if (maximizedControl != null && !cells.Contains(maximizedControl))
                {
                    maximizedControl = null;
                }
            }
            finally
            {
                ResumeLayout(false);
            }
            LayoutCells();
        }

        /// <summary>Adds the grid's child controls, in their places' order, to the list.</summary>
        public void GetAllControls(List<Control> list)
        {
            list.AddRange(cells);
        }

        /// <summary>The maximized child, else the child that has the focus, else the first.</summary>
        public Control GetActiveControl()
        {
            return maximizedControl ?? cells.FirstOrDefault(c => c.ContainsFocus) ?? cells.FirstOrDefault();
        }

        /// <summary>Shows one child over the whole grid (null: all children in their places again).</summary>
        public void SetMaximizedControl(Control control)
        {
            maximizedControl = control != null && cells.Contains(control) ? control : null;
            LayoutCells();
        }

        /// <summary>The shares of the rows, then of the columns.</summary>
        public List<double> GetSettings()
        {
            return rowShares.Concat(columnShares).ToList();
        }

        /// <summary>Takes shares saved by GetSettings, when they fit the grid's size.</summary>
        public void SetSettings(List<double> settings)
        {
            if (settings == null || settings.Count != rows + columns || settings.Any(x => x <= 0))
            {
                return;
            }
            rowShares = settings.Take(rows).ToArray();
            columnShares = settings.Skip(rows).ToArray();
            LayoutCells();
        }

        /// <summary>The rows and columns were resized by the user (Recreate shares the space evenly again).</summary>
        public bool CanRecreate()
        {
            return !IsEven(rowShares) || !IsEven(columnShares);
        }

        public void Recreate()
        {
            rowShares = EvenShares(rows);
            columnShares = EvenShares(columns);
            LayoutCells();
        }

        public void ThemeChanged()
        {
            BackColor = AppContext2.Instance.ThemeColors.Colors.Window_SeparatorTopColor;
            Invalidate();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            LayoutCells();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (maximizedControl == null && e.Button == MouseButtons.Left)
            {
                dragRow = HitSplitter(Edges(rowShares, ClientSize.Height), e.Y);
                dragColumn = dragRow < 0 ? HitSplitter(Edges(columnShares, ClientSize.Width), e.X) : -1;
                Capture = dragRow >= 0 || dragColumn >= 0;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragRow >= 0)
            {
                MoveSplitter(rowShares, dragRow, e.Y, ClientSize.Height);
            }
            else if (dragColumn >= 0)
            {
                MoveSplitter(columnShares, dragColumn, e.X, ClientSize.Width);
            }
            else if (maximizedControl == null)
            {
                Cursor = HitSplitter(Edges(rowShares, ClientSize.Height), e.Y) >= 0 ? Cursors.HSplit
                    : HitSplitter(Edges(columnShares, ClientSize.Width), e.X) >= 0 ? Cursors.VSplit : Cursors.Default;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            dragRow = dragColumn = -1;
            Capture = false;
        }

        private void MoveSplitter(double[] shares, int index, int position, int length)
        {
            int[] edges = Edges(shares, length);
            int before = edges[index];
            int after = edges[index + 2];
            int clamped = Math.Max(before + 20, Math.Min(after - 20, position));
            double pair = shares[index] + shares[index + 1];
            double span = after - before;
            if (span <= 0)
            {
                return;
            }
            shares[index] = pair * (clamped - before) / span;
            shares[index + 1] = pair - shares[index];
            LayoutCells();
        }

        private void LayoutCells()
        {
            if (cells.Count == 0 || rows == 0 || columns == 0)
            {
                return;
            }
            if (maximizedControl != null)
            {
                foreach (Control control in cells)
                {
                    control.Visible = ReferenceEquals(control, maximizedControl);
                }
                maximizedControl.Bounds = ClientRectangle;
                return;
            }
            int[] rowEdges = Edges(rowShares, ClientSize.Height);
            int[] columnEdges = Edges(columnShares, ClientSize.Width);
            for (int i = 0; i < cells.Count; i++)
            {
                int row = i / columns;
                int column = i % columns;
                Control control = cells[i];
                if (row >= rows)
                {
                    control.Visible = false;
                    continue;
                }
                control.Visible = true;
                int top = rowEdges[row] + (row > 0 ? SplitterSize / 2 : 0);
                int bottom = rowEdges[row + 1] - (row < rows - 1 ? SplitterSize / 2 : 0);
                int left = columnEdges[column] + (column > 0 ? SplitterSize / 2 : 0);
                int right = columnEdges[column + 1] - (column < columns - 1 ? SplitterSize / 2 : 0);
                control.Bounds = new Rectangle(left, top, Math.Max(0, right - left), Math.Max(0, bottom - top));
            }
        }

        /// <summary>The edges of the parts of a length shared by the shares: 0, the inner edges, length.</summary>
        private static int[] Edges(double[] shares, int length)
        {
            int[] edges = new int[shares.Length + 1];
            double total = shares.Sum();
            double sum = 0;
            for (int i = 0; i < shares.Length; i++)
            {
                edges[i] = (int)Math.Round(length * sum / (total > 0 ? total : 1));
                sum += shares[i];
            }
            edges[shares.Length] = length;
            return edges;
        }

        /// <summary>The inner edge (splitter) near the position: its index less one, or -1.</summary>
        private static int HitSplitter(int[] edges, int position)
        {
            for (int i = 1; i < edges.Length - 1; i++)
            {
                if (Math.Abs(edges[i] - position) <= SplitterSize)
                {
                    return i - 1;
                }
            }
            return -1;
        }

        private static double[] EvenShares(int count)
        {
            return Enumerable.Repeat(1.0 / Math.Max(1, count), Math.Max(0, count)).ToArray();
        }

        private static bool IsEven(double[] shares)
        {
            return shares.All(x => Math.Abs(x - 1.0 / shares.Length) < 0.001);
        }
    }
}
