/*
 * Provides DataGridView cells and editing controls for a grid that implements IReorderable, and
 * for some cells is a ColouringGrid. The navigating editors catch key messages before the text or
 * combo box handles them and turn Return and arrow keys into row moves on the grid. The editable
 * combo cell lets typed text become a new list item and maps names back to ListItem objects. The
 * icon button cell paints a themed icon that reacts to hover and press, and the image combo cell
 * owner-draws numbered symbol bitmaps in both the cell and its drop-down list.
 */
namespace App.Grid
{
    using System;
    using System.Windows.Forms;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using App.Theming;

    public class NavigatingTextBoxEditingControl : DataGridViewTextBoxEditingControl
    {
        /// <summary>
        /// Chooses what the Up key does: true moves up, false moves down, as the Up case below
        /// shows.
        /// </summary>
        public bool MoveUpOnUp = true;
        public override bool PreProcessMessage(ref Message msg)
        {
            // The low 16 bits of WParam carry the key code, which is compared against Keys values.
            Keys keyData = (Keys)((int)msg.WParam & 65535);
            // 256 and 258 are the Windows key-down and character messages; only these two are
            // examined, and all other messages go to the base handling.
            if (msg.Msg == 256 || msg.Msg == 258)
            {
                switch (keyData)
                {
                    // Returning true marks the key as handled, so the text box never sees it. The
                    // grid must implement IReorderable, otherwise the cast throws.
                    case Keys.Return:
                        ((IReorderable)this.EditingControlDataGridView).MoveDown();
                        return true;
                    case Keys.Down:
                        // Down messages with exactly this LParam value take the default path
                        // instead of moving the row.
                        if (msg.LParam.ToInt32() == 655361)
                            return base.PreProcessMessage(ref msg);
                        ((IReorderable)this.EditingControlDataGridView).MoveDown();
                        return true;
                    case Keys.Up:
                        // LParam is compared here through its string form; this one value takes
                        // the default path instead of moving.
                        if (msg.LParam.ToString() == "524289")
                            return base.PreProcessMessage(ref msg);
                        if (this.MoveUpOnUp)
                            ((IReorderable)this.EditingControlDataGridView).MoveUp();
                        else
                            ((IReorderable)this.EditingControlDataGridView).MoveDown();
                        return true;
                }
            }
            return base.PreProcessMessage(ref msg);
        }
    }
    public class NavigatingTextBoxCell : DataGridViewTextBoxCell
    {
        public bool MoveUpOnUpByDefault = true;
        public override Type EditType
        {
            get { return typeof(NavigatingTextBoxEditingControl); }
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            // The flag is copied on every initialization because the grid can reuse one editing
            // control across cells, and each cell carries its own setting.
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            (this.DataGridView.EditingControl as NavigatingTextBoxEditingControl).MoveUpOnUp = this.MoveUpOnUpByDefault;
        }
    }
    public class NavigatingComboBoxEditingControl : DataGridViewComboBoxEditingControl
    {
        public override bool PreProcessMessage(ref Message msg)
        {
            Keys keyData = (Keys)((int)msg.WParam & 65535);
            if (msg.Msg == 256 || msg.Msg == 258)
            {
                // Only Return is taken over; arrow keys keep normal combo box behaviour, so they
                // still change the selection.
                if (keyData == Keys.Return)
                {
                    ((IReorderable)this.EditingControlDataGridView).MoveDown();
                    return true;

                }
            }
            return base.PreProcessMessage(ref msg);
        }
    }
    public class EditableComboBoxCell : DataGridViewComboBoxCell
    {
        private bool editable;
        public bool IsEditable { get { return editable; } set { editable = value; } }
        public override Type EditType { get { return typeof(NavigatingComboBoxEditingControl); } }
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {

            // Grid events are switched off while the base class sets up the editor and switched
            // back on afterwards. This needs the grid to be a ColouringGrid, otherwise the cast
            // throws.
            if (this.DataGridView != null)
            {
                ((ColouringGrid)this.DataGridView).EventsEnabled = false;
            }

            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            // Editable cells switch the shared editor to DropDown style with suggestions, so the
            // user can type text that is not in the list.
            if (this.editable)
            {
                NavigatingComboBoxEditingControl ddl = this.DataGridView.EditingControl as NavigatingComboBoxEditingControl;

                ddl.DropDownStyle = ComboBoxStyle.DropDown;
                ddl.AutoCompleteMode = AutoCompleteMode.Suggest;
            }
            if (this.DataGridView != null)
            {
                ((ColouringGrid)this.DataGridView).EventsEnabled = true;
            }
        }
        public override void DetachEditingControl()
        {
            // After detaching, the typed text is added to Items if it is new, copied to a RowTag
            // held in Tag, and stored as the cell value. This is how free text survives the end of
            // the edit.
            base.DetachEditingControl();
            if (this.editable)
            {
                string s = this.DataGridView.EditingControl.Text;
                if (!this.Items.Contains(s))
                {
                    this.Items.Add(s);
                }
                if (this.Tag != null && this.Tag is RowTag)
                {
                    ((RowTag)this.Tag).Text = s;
                }
                this.Value = s;
            }

        }
        protected override bool SetValue(int rowIndex, object value)
        {
            // Only non-empty text that is not yet listed is added, and in that case the tag's Text
            // and Value are updated too. Listed or empty values skip this step.
            if (this.editable && value != null && value.ToString() != "")
            {
                if (!this.Items.Contains(value.ToString()))
                {
                    this.Items.Add(value.ToString());
                    if (this.Tag != null)
                    {
                        ((RowTag)this.Tag).Text = value.ToString();
                    }
                    this.Value = value;
                }
            }

            try
            {
                // When the cell currently holds a ListItem, the incoming text is replaced with the
                // item whose Name matches. For example, if Items holds a ListItem named "Buy",
                // SetValue(r, "Buy") passes that ListItem to the base. Any exception in this
                // lookup is swallowed and the original value is passed on.
                if (this.Value is App.Binding.ListItem && value != null)
                {

                    for (int i = 0; i < this.Items.Count; i++)
                    {
                        if (((App.Binding.ListItem)this.Items[i]).Name == value.ToString())
                        {
                            value = this.Items[i];
                            break;
                        }
                    }
                }
            }
            catch { }
            return base.SetValue(rowIndex, value);

        }
        public void AddItem(string item)
        {
            if (!this.Items.Contains(item))
            {
                this.Items.Add(item);
            }
        }
        public void RemoveItem(string item)
        {
            // When exactly one item remains, Value is cleared first, whichever item is being
            // removed.
            if (this.Items.Count == 1)
            {
                this.Value = null;
            }
            if (this.Items.Contains(item))
            {

                this.Items.Remove(item);
            }
        }
    }
    public class IconButtonCell : DataGridViewButtonCell
    {
        static StringFormat centeredFormat = new StringFormat();
        private bool hovered = false;
        private bool pressed;
        static IconButtonCell()
        {
            centeredFormat.LineAlignment = StringAlignment.Center;
            centeredFormat.Alignment = StringAlignment.Center;
            centeredFormat.FormatFlags = StringFormatFlags.NoWrap;
        }
        protected override void Paint(System.Drawing.Graphics graphics, System.Drawing.Rectangle clipBounds, System.Drawing.Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // The given paint parts are overridden so that only background, border and selection
            // are drawn by the base; no button face or text is painted.
            paintParts = DataGridViewPaintParts.Background | DataGridViewPaintParts.Border | DataGridViewPaintParts.SelectionBackground;
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
            Rectangle rec = cellBounds;

            // Cells 4 pixels wide or narrower get no icon.
            if (rec.Width <= 4)
                return;


            System.Drawing.Image image = null;
            if (this.DataGridView != null && this.DataGridView is ColouringGrid)
            {
                // The hover state picks which of two themed 16x16 bitmaps is drawn. Grids that are
                // not a ColouringGrid leave image null, so nothing is drawn.
                image = hovered ? ThemeManager.GetInstance().ThemeBrushes.GetBitmap("common_icons.16x16_icon_view_hover.png", false) : ThemeManager.GetInstance().ThemeBrushes.GetBitmap("common_icons.16x16_icon_view_default.png", false);
            }


            // Shrinks the rectangle by 2 pixels on each side and 1 more in each dimension. For
            // example, a 20x18 cell becomes 15x13, and a 5-wide cell becomes 0 wide, which the
            // next check raises to 1.
            rec.Inflate(-2, -2);
            rec.Width--;
            rec.Height--;

            if (rec.Width == 0)
                rec.Width = 1;
            if (rec.Height == 0)
                rec.Height = 1;

            // Read-only cells show no icon. A pressed cell shifts the icon 1 pixel right and down
            // to look pushed in.
            if (this.ReadOnly == false)
            {
                if (this.pressed)
                {
                    rec.X++;
                    rec.Y++;
                }

                if (image != null)
                {
                    // Draws the icon at its own size, centred in the rectangle by subtracting half
                    // of its size from the rectangle's centre.
                    graphics.DrawImageUnscaled(image, rec.Left + rec.Width / 2 - image.Width / 2, rec.Top + rec.Height / 2 - image.Height / 2);
                }
            }
        }




        protected override void OnMouseEnter(int rowIndex)
        {
            this.hovered = true;
            // Hover changes only cached state, so the cell is asked to repaint to swap the icon.
            this.DataGridView.UpdateCellValue(this.ColumnIndex, this.RowIndex);
            base.OnMouseEnter(rowIndex);
        }
        protected override void OnMouseLeave(int rowIndex)
        {
            this.hovered = false;
            // Leaving also clears pressed, so a button held while the pointer leaves does not keep
            // its pushed offset.
            this.pressed = false;
            this.DataGridView.UpdateCellValue(this.ColumnIndex, this.RowIndex);
            base.OnMouseLeave(rowIndex);
        }
        protected override void OnMouseDown(DataGridViewCellMouseEventArgs e)
        {
            this.pressed = true;
            base.OnMouseDown(e);
        }
        protected override void OnMouseUp(DataGridViewCellMouseEventArgs e)
        {
            this.pressed = false;
            base.OnMouseUp(e);
        }
        protected override Size GetPreferredSize(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex, Size constraintSize)
        {
            Size size = base.GetPreferredSize(graphics, cellStyle, rowIndex, constraintSize);
            // Only the height is replaced, with the font height plus 7, so a 13-pixel font gives
            // 20. The width comes from the base.
            size.Height = (cellStyle.Font.Height) + 7;
            return size;
        }

        protected override void Dispose(bool disposing)
        {
            if (this.Tag != null)
            {
  
                // A disposable Tag is disposed together with the cell, and Tag is then cleared
                // whether or not it was disposable.
                IDisposable d = this.Tag as IDisposable;

                if (d != null)
                {
                    d.Dispose();
                }
                this.Tag = null;
            }
            base.Dispose(disposing);
        }
    }
    public class ImageComboBoxCell : DataGridViewComboBoxCell
    {
        public ImageComboBoxCell()
        {
            // Items are the integers 0 to 113; each one selects a symbol bitmap by its index.
            for (int i = 0; i < 114; i++)
            {
                this.Items.Add(i);
            }
        }
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            // Forces a white editor background before the base applies the style, so the symbols
            // are drawn on white.
            dataGridViewCellStyle.BackColor = Color.White;

            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            DataGridViewComboBoxEditingControl ddl = this.DataGridView.EditingControl as DataGridViewComboBoxEditingControl;

            // DropDownList limits the choice to the listed items, and fixed owner drawing with
            // ItemHeight 20 hands every row to Editor_DrawItem.
            ddl.DropDownStyle = ComboBoxStyle.DropDownList;
            ddl.DrawMode = DrawMode.OwnerDrawFixed;
            // The handler is attached on each initialization and removed in DetachEditingControl,
            // so a reused editor does not build up duplicate handlers.
            ddl.DrawItem += new DrawItemEventHandler(Editor_DrawItem);
            ddl.MaxDropDownItems = 10;
            ddl.SelectedItem = this.Value;
            ddl.ItemHeight = 20;
        }
        void Editor_DrawItem(object sender, DrawItemEventArgs e)
        {
            // An index of -1 means there is no item to draw.
            if (e.Index == -1)
            { return; }
            // The background, including the selection highlight, is painted before the symbol, so
            // the symbol sits on top of it.
            e.DrawBackground();
            e.DrawFocusRectangle();

            this.DrawValue(e.Graphics, (int)this.Items[e.Index], e.Bounds, e.ForeColor, e.Index);

        }
        private void DrawValue(Graphics gr, int value, Rectangle rect, Color foreColor, int index)
        {
            if (index >= 0)
            {
                // The bitmap is loaded for each draw and disposed right after. It is centred
                // horizontally and aligned to the top of the rectangle. The image comes from the
                // index, not from value.
                using (Bitmap img = LoadSymbolBitmap(GetImageFileName(index), "small"))
                {
                    int wCenter = rect.Width / 2 - img.Width / 2;
                    gr.DrawImage(img, rect.Left + wCenter, rect.Top);
                }
            }
        }

        protected override void Paint(System.Drawing.Graphics graphics, System.Drawing.Rectangle clipBounds, System.Drawing.Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // Content foreground is left out, so the base never draws the number as text; only the
            // symbol appears.
            DataGridViewPaintParts p = DataGridViewPaintParts.Background | DataGridViewPaintParts.Border | DataGridViewPaintParts.Focus | DataGridViewPaintParts.SelectionBackground;
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, p);
            Rectangle argets = cellBounds;

            argets.Y += 2;
            // A null value draws no symbol; any other non-int type makes this cast throw.
            if (value == null)
                return;
            int x = (int)value;
            DrawValue(graphics, x, argets, cellStyle.ForeColor, x);
        }
        public override void DetachEditingControl()
        {
            // The handler is removed before the base detaches the editor, while EditingControl is
            // still available here.
            DataGridViewComboBoxEditingControl ddl = this.DataGridView.EditingControl as DataGridViewComboBoxEditingControl;
            ddl.DrawItem -= new DrawItemEventHandler(Editor_DrawItem);
            base.DetachEditingControl();
        }
        public override Type ValueType { get { return typeof(int); } }
        public override Type FormattedValueType { get { return typeof(string); } }

        public static string GetImageFileName(int i)
        {
            // Numbers are one-based and zero-padded to three digits: index 0 gives "001.BMP", 9
            // gives "010.BMP", and 113 gives "114.BMP".
            string s = (i + 1).ToString();
            if (s.Length == 1)
            {
                s = "00" + s;
            }
            else if (s.Length == 2)
            {
                s = "0" + s;
            }
            return s + ".BMP";
        }
        public static Bitmap LoadSymbolBitmap(string s, string size)
        {
            // The resource name is built as "resources.symbols." plus the lowercased size, a dot
            // and the file name, for example "resources.symbols.small.001.BMP".
            Bitmap bmp = AppPaths.Images.LoadBitmap("resources.symbols." + size.ToLower() + "." + s);

            Color colorToMakeTransparent = Color.FromArgb(255, 255, 255);
            // Pure white pixels become transparent, so the symbol's white background does not
            // cover the cell.
            bmp.MakeTransparent(colorToMakeTransparent);

            return bmp;
        }
          
    }
}
