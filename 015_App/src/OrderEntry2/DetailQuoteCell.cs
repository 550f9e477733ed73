/*
 * Draws one slot of a grid of detail-quote entries and defines the grid that holds them. A cell
 * with a quote paints a background chosen by hover and press state, a border and the quote text. A
 * cell without a quote is invisible outside edit mode; in edit mode it shows an outlined box with
 * a plus sign. Brushes, pens and the font come from the application theme in InitializeGraphics,
 * which the constructor calls. The matrix takes its cell size from the one static size all cells
 * share and creates empty slots as cells holding null.
 */
#region Using

using System;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace OrderEntry2
{
    public class DetailQuoteCell : MatrixControls.MatrixCell
    {
        private static readonly Size cellSize;

        private DetailQuote detailQuote;
        private Font cellFont;
        private StringFormat cellStringFormat;
        private Brush foregroundBrush;
        private Brush defaultBackgroundBrush;
        private Brush hoverBackgroundBrush;
        private Brush pressedBackgroundBrush;
        private Pen borderPen;
        private Pen addNewDefaultBorderPen;
        private Pen addNewHoverBorderPen;
        private Brush addNewBackgroundBrush;

        static DetailQuoteCell()
        {
            // Every cell shares one fixed size of 75 by 31 pixels, which the matrix also reports
            // as its CellSize.
            cellSize = new Size(75, 31);
        }

        /// <summary>
        /// A null quote marks an empty slot, and Draw and GetToolTipText both branch on it.
        /// </summary>
        public bool IsEmpty => detailQuote == null;

        /// <summary>
        /// The entry the cell holds; null for an empty slot.
        /// </summary>
        public DetailQuote Quote { get => detailQuote; set => detailQuote = value; }
        public DetailQuoteCell(DetailQuote detailQuoteInfo)
        {
            detailQuote = detailQuoteInfo;
            // Each cell draws with its own clone of the shared string format.
            cellStringFormat = (StringFormat)RenderResources.CellStringFormat.Clone();
            // Theme colors are read once here, so an existing cell picks up new colors only when
            // InitializeGraphics runs again.
            InitializeGraphics();
        }

        public static Size CellSize => cellSize;

        public void Draw(Graphics g, Rectangle rect, bool mouseHover, bool mousePressed, bool editMode)
        {
            // Empty slots draw nothing unless the grid is in edit mode.
            if (detailQuote == null && !editMode) return;
            if (editMode && detailQuote == null)
            {
                g.FillRectangle(addNewBackgroundBrush, rect);
                Pen addNewBorderPen = addNewDefaultBorderPen;

                if (mouseHover)
                    addNewBorderPen = addNewHoverBorderPen;

                // Shrinking width and height by the pen width keeps the right and bottom edges
                // inside rect. With a 1-pixel pen on a 75-pixel-wide rect at x = 0, the outline
                // spans x = 0 to 74.
                g.DrawRectangle(addNewBorderPen, rect.X, rect.Y, rect.Width - (int)addNewBorderPen.Width,
                    rect.Height - (int)addNewBorderPen.Width);

                // These are the center of the cell, and each arm of the plus reaches 5 pixels from
                // it. A 75 by 31 rect at (0,0) gets its plus centered at (37,15).
                int plusXenter = rect.X + rect.Width / 2;
                int plusYenter = rect.Y + rect.Height / 2;
                g.DrawLine(addNewBorderPen, plusXenter - 5, plusYenter, plusXenter + 5, plusYenter);
                g.DrawLine(addNewBorderPen, plusXenter, plusYenter - 5, plusXenter, plusYenter + 5);
            }
            else
            {
                Brush backgroundBrush;
                // The pressed look also needs hover, so a press with the pointer outside the cell
                // shows the default background.
                if (mouseHover && mousePressed) backgroundBrush = pressedBackgroundBrush;
                else if (mouseHover) backgroundBrush = hoverBackgroundBrush;
                else backgroundBrush = defaultBackgroundBrush;

                g.FillRectangle(backgroundBrush, rect);
                g.DrawRectangle(borderPen, rect.X, rect.Y, rect.Width - (int)borderPen.Width,
                    rect.Height - (int)borderPen.Width);

                // Colons are stripped only for display; the tooltip still returns the full text.
                string cellString = detailQuote.Text.Replace(":", string.Empty);
                g.DrawString(cellString, cellFont, foregroundBrush, rect, cellStringFormat);
            }
        }

        public void InitializeGraphics()
        {
            cellFont = AppContext2.Instance.GetFonts()
                .GetMatrixFont();
            foregroundBrush = new SolidBrush(AppContext2.Instance
                .ThemeColors.Colors.MatrixCellControl_ForegroundColor);

            defaultBackgroundBrush = new SolidBrush(AppContext2.Instance
                .ThemeColors.Colors.MatrixCellControl_DetailQuoteDesign_DefaultBackgroundColor);
            hoverBackgroundBrush = new SolidBrush(AppContext2.Instance
                .ThemeColors.Colors.MatrixCellControl_DetailQuoteDesign_HoverBackgroundColor);
            pressedBackgroundBrush = new SolidBrush(AppContext2.Instance
                .ThemeColors.Colors.MatrixCellControl_DetailQuoteDesign_PressedBackgroundColor);
            borderPen = new Pen(AppContext2.Instance
                .ThemeColors.Colors.MatrixCellControl_DetailQuoteDesign_DefaultBorderColor);

            addNewBackgroundBrush = new SolidBrush(AppContext2.Instance
                .ThemeColors.Colors.MatrixCellControl_DetailQuoteDesign_AddNew_DefaultBackground);
            addNewDefaultBorderPen = new Pen(AppContext2.Instance
                .ThemeColors.Colors.MatrixCellControl_DetailQuoteDesign_AddNew_DefaultBorderColor);
            addNewHoverBorderPen = new Pen(AppContext2.Instance
                .ThemeColors.Colors.MatrixCellControl_DetailQuoteDesign_AddNew_HoverBorderColor);
        }

        public string GetToolTipText()
        {
            // An empty slot's tooltip is the localized hint for adding a new entry.
            if (IsEmpty)
            {
                return Charting.Localization2.Translate(
                    "screen.TimeFrameEdit.AddNew.ToolTip");
            }

            return detailQuote.Text;
        }

        public MatrixControls.MatrixCell CloneCell()
        {
            // The clone is built from detailQuote.Copy() rather than from this cell's own quote
            // reference.
            return new DetailQuoteCell(detailQuote.Copy());
        }
    }

    public class DetailQuoteMatrix : MatrixControls.MatrixBase
    {
        protected override int HorizontalPadding => 8;

        protected override int VerticalPadding => 8;

        protected override Size CellSize => DetailQuoteCell.CellSize;

        public DetailQuoteMatrix(MatrixControls.MatrixCell[,] storage) : base(storage)
        {
        }

        public override MatrixControls.MatrixCell CreateEmptyCell()
        {
            // Empty slots are cells with a null quote, which IsEmpty reports and Draw paints only
            // in edit mode.
            return new DetailQuoteCell(null);
        }

        public override void InitializeGraphics()
        {
            base.InitializeGraphics();
        }
    }
}
