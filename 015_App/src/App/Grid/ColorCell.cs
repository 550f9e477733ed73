/*
 * Edits a color stored in the cell's value as an int ARGB number, painting its own swatch, text
 * and buttons instead of hosting an editing control. Paint fills the background, draws a 20-pixel
 * swatch and the RGB text, and while editing adds a "..." button and, when a color is set, an "X"
 * button. OnMouseClick hit-tests those buttons with the same geometry Paint uses: "..." opens a
 * ColorDialog and "X" resets the value to the ARGB of Color.Empty. The isEditing and
 * ignoreNextClick flags are set when editing starts and cleared when it ends.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design.Behavior;
using System.Windows.Forms.Layout;
using System.Windows.Forms.ComponentModel;
using System.Windows.Forms.ComponentModel.Com2Interop;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using ICSharpCode.AvalonEdit.Highlighting;

namespace App.Grid
{
    public class ColorCell : DataGridViewCell
    {
        private bool isEditing = false;
        private bool ignoreNextClick = false;
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            // The base editing control is detached at once, so no control covers the cell and
            // Paint and OnMouseClick do the editing; calling the base version skips this class's
            // override, which would reset the flags.
            base.DetachEditingControl();
            this.isEditing = true;
            // The click that starts editing is swallowed by OnMouseClick, so the buttons drawn for
            // editing react only to a later click.
            this.ignoreNextClick = true;
        }
        public override void DetachEditingControl()
        {
            base.DetachEditingControl();
            this.isEditing = false;
            this.ignoreNextClick = false;
        }
        /// <summary>
        /// Value must hold a boxed int: every (int)base.Value cast below throws if it is null or of
        /// another type.
        /// </summary>
        public override Type ValueType
        {
            get
            {
                return typeof(int);
            }
        }
        /// <summary>
        /// Alpha is not shown, so Color.FromArgb(128, 10, 20, 30) gives "(R=10, G=20, B=30)"; any
        /// color whose ARGB equals that of Color.Empty shows as "&lt;Empty&gt;".
        /// </summary>
        private string FormatColor(Color color)
        {
            if (color.ToArgb() == Color.Empty.ToArgb())
            {
                return "<Empty>";
            }
            return string.Concat(new string[]
            {
                "(R=",
                color.R.ToString(),
                ", G=",
                color.G.ToString(),
                ", B=",
                color.B.ToString(),
                ")"
            });
        }
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            Color color;
            if (!base.Selected)
            {
                color = cellStyle.BackColor;
            }
            else
            {
                // The selection color comes from the grid's default style, not from cellStyle.
                color = this.DataGridView.DefaultCellStyle.SelectionBackColor;
            }
            graphics.FillRectangle(new SolidBrush(color), cellBounds);
            base.PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
            Rectangle rect = new Rectangle(cellBounds.Left + 5, cellBounds.Y + 4, 20, cellBounds.Height - 10);
            graphics.FillRectangle(new SolidBrush(Color.FromArgb((int)base.Value)), rect);
            // The text area starts 28 pixels in, past the 5-pixel inset and 20-pixel swatch; the
            // width is not reduced, and the button rectangles below are measured from this shifted
            // left edge.
            cellBounds.X += 28;
            graphics.DrawString(this.FormatColor(Color.FromArgb((int)base.Value)), new Font(FontFamily.GenericSansSerif, 8f), Brushes.Black, cellBounds, global::Localization.TextFormats.LeftCenter);
            if (this.isEditing)
            {
                // rectangle3 is the "X" button and rectangle4 the "..." button; OnMouseClick
                // rebuilds the same two rectangles, so any change here must be made there too.
                Rectangle rectangle3 = new Rectangle(cellBounds.Left + cellBounds.Width - 50, cellBounds.Y + 3, 15, cellBounds.Height - 7);
                Rectangle rectangle4 = new Rectangle(cellBounds.Left + cellBounds.Width - 70, cellBounds.Y + 3, 15, cellBounds.Height - 7);
                graphics.FillRectangle(Brushes.LightGreen, rectangle4);
                graphics.DrawRectangle(Pens.DimGray, rectangle4);
                graphics.DrawString("...", new Font(FontFamily.GenericSansSerif, 8f), Brushes.Black, rectangle4, global::Localization.TextFormats.CenterCenter);
                if ((int)base.Value != Color.Empty.ToArgb())
                {
                    graphics.FillRectangle(new SolidBrush(Color.FromArgb(255, 128, 128)), rectangle3);
                    graphics.DrawRectangle(Pens.DimGray, rectangle3);
                    graphics.DrawString("X", new Font(FontFamily.GenericSansSerif, 8f), Brushes.Black, rectangle3, global::Localization.TextFormats.CenterCenter);
                }
            }
        }
        protected override void OnMouseClick(DataGridViewCellMouseEventArgs e)
        {
            if (this.ignoreNextClick)
            {
                this.ignoreNextClick = false;
                return;
            }
            if (this.isEditing)
            {
                // GetCellDisplayRectangle gives grid coordinates while e.Location is relative to
                // the cell, so the point is moved by the cell's original X and Y, and the 28-pixel
                // shift matches Paint. For a cell at X=100 with width 120, "..." spans 178 to 193,
                // and a click at cell x=80 maps to 180 and hits it.
                Rectangle cellDisplayRectangle = this.DataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                cellDisplayRectangle.X += 28;
                Point location = e.Location;
                location.X += cellDisplayRectangle.X - 28;
                location.Y += cellDisplayRectangle.Y;
                Rectangle rectangle = new Rectangle(cellDisplayRectangle.Left + cellDisplayRectangle.Width - 50, cellDisplayRectangle.Y + 3, 15, cellDisplayRectangle.Height - 7);
                Rectangle rectangle2 = new Rectangle(cellDisplayRectangle.Left + cellDisplayRectangle.Width - 70, cellDisplayRectangle.Y + 3, 15, cellDisplayRectangle.Height - 7);
                if (rectangle2.Contains(location))
                {
                    ColorDialog colorDialog = new ColorDialog();
                    colorDialog.Color = Color.FromArgb((int)base.Value);
                    // Value is written only when the dialog returns OK with a different color, so
                    // cancelling or picking the same color leaves the cell unchanged.
                    if (colorDialog.ShowDialog() == DialogResult.OK && (int)base.Value != colorDialog.Color.ToArgb())
                    {
                        base.Value = colorDialog.Color.ToArgb();
                    }
                }
                else if ((int)base.Value != Color.Empty.ToArgb() && rectangle.Contains(location))
                {
                    base.Value = Color.Empty.ToArgb();
                }
            }
            base.OnMouseClick(e);
        }
        /// <summary>
        /// Double-click opens the dialog whether or not the cell is in edit mode, and writes Value
        /// under the same rule as the "..." button.
        /// </summary>
        protected override void OnDoubleClick(DataGridViewCellEventArgs e)
        {
            ColorDialog colorDialog = new ColorDialog();
            colorDialog.Color = Color.FromArgb((int)base.Value);
            if (colorDialog.ShowDialog() == DialogResult.OK && (int)base.Value != colorDialog.Color.ToArgb())
            {
                base.Value = colorDialog.Color.ToArgb();
            }
            base.OnDoubleClick(e);
        }
    }
}
