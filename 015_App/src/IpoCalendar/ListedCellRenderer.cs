using System.Drawing;
using QuickTableControls;

namespace IpoCalendar
{
    /// <summary>
    /// The listed IPOs' price column: the current price in the theme's up colour when it is above the IPO's initial
    /// price (the row's column 3), in the down colour when below, else the table's own colour. Cells without two
    /// numbers are left to the table's default drawing.
    /// </summary>
    public class ListedCellRenderer : QuickTableControls.CellStyle
    {
        private const int InitialPriceColumn = 3;

        public override void DrawCell(Graphics gr, CellPaintEventArgs e)
        {
            base.DrawCell(gr, e);
            if (e == null || e.Handled || e.Cell == null || !(e.Cell.Value is double))
            {
                return;
            }
            double price = (double)e.Cell.Value;
            object initial = e.Item?.getValue(InitialPriceColumn);
            if (!(initial is double) || double.IsNaN(price) || double.IsNaN((double)initial))
            {
                return;
            }
            double initialPrice = (double)initial;
            if (price == initialPrice)
            {
                return;
            }
            var colors = AppContext2.Instance.ThemeColors.Colors;
            Color color = price > initialPrice ? colors.TableValueUpForeColor : colors.TableValueDownForeColor;
            using (var brush = new SolidBrush(color))
            {
                gr.DrawString(e.Cell.Text, e.Font, brush, e.Bounds, e.Format);
            }
            e.Handled = true;
        }
    }
}
