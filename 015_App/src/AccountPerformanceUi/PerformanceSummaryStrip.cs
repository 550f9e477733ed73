using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Resources;

namespace AccountPerformanceUi
{
    /// <summary>
    /// The strip over the performance table: its cells side by side, each with its title on top and
    /// its value below (the win colour for a positive value, the loss colour for a negative one).
    /// </summary>
    public class PerformanceSummaryStrip : Control
    {
        private readonly List<PerformanceColumnInfo> cells = new List<PerformanceColumnInfo>();
        private readonly ToolTip toolTip = new ToolTip();
        private readonly Dictionary<string, string> titles = new Dictionary<string, string>();
        private Color positiveColor = Color.Green;
        private Color negativeColor = Color.Red;
        private int hoveredCell = -1;

        public PerformanceSummaryStrip()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        public List<PerformanceColumnInfo> Cells
        {
            get { return cells; }
        }

        public void ApplyTheme()
        {
            var colors = AppContext2.Instance.ThemeColors.Colors;
            positiveColor = colors.AccountPerformance_Table_WinColor;
            negativeColor = colors.AccountPerformance_Table_LossColor;
            Invalidate();
        }

        public void ApplyLocalization()
        {
            titles.Clear();
            Invalidate();
        }

        private string GetTitle(PerformanceColumnInfo cell)
        {
            if (string.IsNullOrEmpty(cell.TitleKey))
                return cell.Title ?? string.Empty;
            string title;
            if (!titles.TryGetValue(cell.TitleKey, out title))
            {
                title = Charting.Localization2.Translate(cell.TitleKey);
                if (string.IsNullOrEmpty(title) || title == cell.TitleKey)
                    title = cell.Title ?? cell.TitleKey;
                titles[cell.TitleKey] = title;
            }
            return title;
        }

        private Rectangle GetCellBounds(int index)
        {
            int width = cells.Count > 0 ? ClientSize.Width / cells.Count : 0;
            return new Rectangle(index * width, 0, width, ClientSize.Height);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics gr = e.Graphics;
            using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter })
            using (Brush titleBrush = new SolidBrush(ForeColor))
            using (Brush positive = new SolidBrush(positiveColor))
            using (Brush negative = new SolidBrush(negativeColor))
            using (Pen separator = new Pen(Color.FromArgb(64, ForeColor)))
            {
                for (int i = 0; i < cells.Count; i++)
                {
                    PerformanceColumnInfo cell = cells[i];
                    Rectangle bounds = GetCellBounds(i);
                    Rectangle top = new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height / 2);
                    Rectangle bottom = new Rectangle(bounds.X, bounds.Y + bounds.Height / 2, bounds.Width, bounds.Height - bounds.Height / 2);
                    gr.DrawString(GetTitle(cell), Font, titleBrush, top, format);
                    if (cell.HasData && !string.IsNullOrEmpty(cell.Data.Text))
                        gr.DrawString(cell.Data.Text + (cell.Suffix ?? string.Empty), Font, cell.IsPositive ? positive : negative, bottom, format);
                    if (i > 0)
                        gr.DrawLine(separator, bounds.Left, bounds.Top + 4, bounds.Left, bounds.Bottom - 4);
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            int index = -1;
            for (int i = 0; i < cells.Count; i++)
            {
                if (GetCellBounds(i).Contains(e.Location))
                    index = i;
            }
            if (index == hoveredCell)
                return;
            hoveredCell = index;
            string key = index >= 0 ? cells[index].TooltipKey : null;
            toolTip.SetToolTip(this, string.IsNullOrEmpty(key) ? null : Charting.Localization2.Translate(key));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                toolTip.Dispose();
            base.Dispose(disposing);
        }
    }
}
