/*
 * Shows a two-state check box with a label taken from the Name of the RowTag in its Tag, drawn 20
 * pixels to the right of the cell's left edge. savedValue keeps a copy of the check state: OnEnter
 * takes it when the cell is entered, ReadValue takes it on request, and WriteValue puts it back
 * into Value. Unchecking the box with a content click clears the RowTag name, so the label then
 * draws empty.
 */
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
    public class LabeledCheckBoxCell : DataGridViewCheckBoxCell
    {
        private bool savedValue;
        /// <summary>
        /// Shared by all instances and built by the first constructor call: left-aligned,
        /// vertically centered, single-line text cut off with an ellipsis.
        /// </summary>
        protected static StringFormat textFormat;
        public void ReadValue()
        {
            // Unlike OnEnter, this cast throws when Value is null or not a bool.
            savedValue = (bool)base.Value;
        }
        public void WriteValue()
        {
            base.Value = savedValue;
        }
        protected override void OnEnter(int rowIndex, bool throughMouseClick)
        {
            // A null or non-bool Value is saved as false.
            savedValue = base.Value is bool && (bool)base.Value;
            base.OnEnter(rowIndex, throughMouseClick);
        }
        public LabeledCheckBoxCell()
            : base(false)
        {
            // Left alignment keeps the check box at the cell's left edge, leaving room for the
            // label drawn 20 pixels in.
            base.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            if (textFormat == null)
            {
                textFormat = new StringFormat();
                textFormat.Alignment = StringAlignment.Near;
                textFormat.LineAlignment = StringAlignment.Center;
                textFormat.Trimming = StringTrimming.EllipsisCharacter;
                textFormat.FormatFlags = StringFormatFlags.NoWrap;
            }
        }
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
            RectangleF layoutRectangle = new RectangleF(cellBounds.X, cellBounds.Y, cellBounds.Width, cellBounds.Height);
            layoutRectangle.Width -= 20f;
            layoutRectangle.X += 20f;

            string text = "";
            if(this.Tag != null)
            {
                // When Tag is set it must be a RowTag; any other type makes this cast throw.
                text = ((RowTag)this.Tag).Name;
            }
            SolidBrush brush = new SolidBrush(((elementState & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected) ? cellStyle.SelectionForeColor : cellStyle.ForeColor);

            graphics.DrawString(text, cellStyle.Font, brush, layoutRectangle, textFormat);
            brush.Dispose();
        }
        public string caption = "";
        protected override void OnContentClick(DataGridViewCellEventArgs e)
        {
            base.OnContentClick(e);
            // EndEdit commits the toggle made by the base handler so Value holds the new state
            // before it is read, and BeginEdit(false) then returns the cell to edit mode without
            // selecting its content.
            this.DataGridView.EndEdit();
            if((bool)this.Value == false && this.Tag != null)
            {
                ((RowTag)this.Tag).Name = "";
            }
            this.DataGridView.BeginEdit(false);
            return;
        }
    }
}
