/*
 * Paints a column header cell with a check box picture to the left of its translated caption, and
 * flips a checked flag on each click. Paint works in three passes: the background with empty text,
 * then the check box image and the border, then only the caption in bounds moved 15 pixels right.
 * The static constructor creates one AdvancedCheckBox and one bitmap of its size that every
 * instance reuses, so each paint redraws that control into the shared bitmap before copying it
 * out.
 */
using com.TalnoNor.Trading.controls;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using com.TalnoNor.Trading.util;

namespace App.Grid
{
    public partial class CheckBoxHeaderCell : DataGridViewColumnHeaderCell
    {
        private Rectangle checkBoxBounds;
        private bool isChecked;
        private static Bitmap checkBoxImage;
        protected override void Paint(Graphics graphics, System.Drawing.Rectangle clipBounds, System.Drawing.Rectangle cellBounds, int rowIndex, DataGridViewElementStates dataGridViewElementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // Translate is applied to value.ToString(), so a null header value throws here before
            // anything is drawn.
            string text = global::Charting.Localization2.Translate(value.ToString());
            formattedValue = "";
            value = "";
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, dataGridViewElementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
            // The box is 13 by 13 pixels, 2 pixels in from the cell's left edge and 3 pixels above
            // its top.
            this.checkBoxBounds = new Rectangle(cellBounds.Location.X + 2, cellBounds.Location.Y - 3, 13, 13);
            if (this.checkBoxBounds.Height < 13)
            {
                this.checkBoxBounds.Height = 13;
            }
            // The shared control is set to this cell's state and back color right before
            // rendering, because every header cell draws through the same control and bitmap.
            hvx.Checked = this.isChecked;
            hvx.BackColor = cellStyle.BackColor;
            hvx.DrawToBitmap(checkBoxImage, hvx.Bounds);
            graphics.DrawImageUnscaled(checkBoxImage, this.checkBoxBounds);
            // The border is painted again after the image so the image does not cover it.
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, dataGridViewElementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, DataGridViewPaintParts.Border);
            // 15 pixels clears the 13-pixel box plus its 2-pixel inset, so the caption starts
            // right after the box.
            cellBounds.X += 15;
            cellBounds.Width -= 15;
            formattedValue = text;
            value = text;
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, dataGridViewElementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, DataGridViewPaintParts.ContentForeground);
        }
        /// <summary>
        /// Any click on the header cell toggles the state, not only one inside checkBoxBounds;
        /// invalidating the whole grid repaints the header so the new image shows.
        /// </summary>
        protected override void OnMouseClick(DataGridViewCellMouseEventArgs e)
        {
            this.isChecked = !this.isChecked;
            this.DataGridView.Invalidate();
            base.OnMouseClick(e);
        }
        /// <summary>
        /// Setting Checked stores the flag without repainting; the new state appears on the next
        /// paint.
        /// </summary>
        public bool Checked
        {
            get
            {
                return isChecked;
            }
            set
            {
                isChecked = value;
            }
        }
        static CheckBoxHeaderCell()
        {
            hvx = new AdvancedCheckBox();
            hvx.BackColor = Color.FromArgb(30, 30, 30);
            checkBoxImage = new Bitmap(hvx.Width, hvx.Height);
        }
    }
}
