using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace QuickTableControls
{
    /// <summary>
    /// How a table cell is drawn and edited beyond plain text. Kind says what the cell is:
    /// 4 a check box (a click reports the inverted value), 51 and 208 a link or two-part button
    /// (a click reports the value), 174 a button (a click runs the column's action), 2 a colour;
    /// any other kind is edited in place: a list when Items are given, a number box when a range
    /// or a step is given, else a text box. The rows name Kind also EditorType, CellType,
    /// IconIndex, Flags ...
    /// </summary>
    public partial class CellStyle
    {
        public CellStyle()
        {
            IsActive = true;
            Increment = 1m;
            Minimum = decimal.MinValue;
            Maximum = decimal.MaxValue;
            ClickedIndex = -1;
        }

        public int Kind { get; set; }

        /// <summary>A hotkey cell also takes keys such as Enter, Escape and the arrows.</summary>
        public bool AllowSpecialKeys { get; set; }

        /// <summary>The style applies (an inactive style leaves the cell plain).</summary>
        public bool IsActive { get; set; }

        public bool IsReadOnly { get; set; }

        public bool Editable
        {
            get { return !IsReadOnly; }
            set { IsReadOnly = !value; }
        }

        /// <summary>The cell's button can be pressed (= Editable; the watchlist sets it on its order and chart button columns).</summary>
        public bool enabled
        {
            get { return !IsReadOnly; }
            set { IsReadOnly = !value; }
        }

        /// <summary>The cell's renderer draws it (the table draws no image).</summary>
        public bool IsCustomPainted { get; set; }

        public bool IsCheckBox { get; set; }

        public string ButtonText { get; set; }

        public Image Image { get; set; }

        public Image HoverImage { get; set; }

        public Image AlternateImage { get; set; }

        public Image ActiveImage { get; set; }

        public Image ActiveHotImage { get; set; }

        public Color ForeColor { get; set; }

        public Color BackColor { get; set; }

        public Font Font { get; set; }

        /// <summary>Digits after the point of the number box.</summary>
        public int DecimalPlaces { get; set; }

        public decimal Increment { get; set; }

        public decimal Minimum { get; set; }

        public decimal Maximum { get; set; }

        /// <summary>How the number is shown (0 plain, 1 as an offset); 55 marks a symbol cell.</summary>
        public int Format { get; set; }

        /// <summary>The choices of a list cell.</summary>
        public List<string> Items { get; set; }

        /// <summary>
        /// The choices of a list cell as objects: text / value pairs (Utils.ComboItem) that the list
        /// shows by their text. The edit reports the chosen pair's value (a product type, a leverage,
        /// a model id), not the pair.
        /// </summary>
        public List<object> ItemObjects { get; set; }

        /// <summary>The parts of a two-part cell where it was drawn, by part index.</summary>
        public Dictionary<int, Rectangle> HitRegions { get; set; }

        /// <summary>The part of the cell last clicked (-1 none).</summary>
        public int ClickedIndex { get; set; }

        /// <summary>The cell being edited with this style, and the table that edits it.</summary>
        public QuickTableCell EditingCell { get; set; }

        public QuickTable Owner { get; set; }

        /// <summary>The part of the cell under a point (-1 none).</summary>
        public int HitTest(Point point)
        {
            if (HitRegions != null)
            {
                foreach (KeyValuePair<int, Rectangle> region in HitRegions)
                {
                    if (region.Value.Contains(point))
                        return region.Key;
                }
            }
            return -1;
        }

        /// <summary>The control that edits a cell of this style, holding the cell's value.</summary>
        public static Control CreateEditor(CellStyle style, ITableItem item)
        {
            object value = style.EditingCell == null ? null : style.EditingCell.Value;
            string text = style.EditingCell == null ? "" : style.EditingCell.Text;
            if (style.Format == 55)
            {
                // A symbol cell (editor kind 55, as the grids' editor factory makes it) is edited in the symbol lookup:
                // Enter applies the instrument found for the typed text, a drop-down closed without one drops the edit.
                AccountLookup.AdvancedSymbolLookup lookup = new AccountLookup.AdvancedSymbolLookup(null, null, GridCellEditors.InstrumentPickerOptions.ShowName | GridCellEditors.InstrumentPickerOptions.Embedded);
                lookup.ShowCurrentComboInstrument(Actions.InstrumentTypeFlags.All);
                lookup.UpdateText(value as LorbeVik.Cache.Instruments.InstrumentDescription);
                lookup.KeyInputSubmited += sender => style.Owner?.BeginInvoke(new Action<object>(style.Owner.EndEdit), true);
                lookup.Cancelled += sender => style.Owner?.BeginInvoke(new Action<object>(style.Owner.EndEdit), false);
                return lookup;
            }
            if (style.ItemObjects != null)
            {
                ComboBox objects = new ComboBox();
                objects.DropDownStyle = ComboBoxStyle.DropDownList;
                objects.Items.AddRange(style.ItemObjects.ToArray());
                // The cell holds the chosen value (or shows the chosen text): either finds the entry.
                int selected = style.ItemObjects.FindIndex(x =>
                    (x is com.TalnoNor.Trading.util.Utils.ComboItem ci && Equals(ci.value, value)) || (x != null && x.ToString() == text));
                objects.SelectedIndex = selected;
                return EndsEdit(objects, style);
            }
            if (style.Items != null)
            {
                ComboBox combo = new ComboBox();
                combo.DropDownStyle = ComboBoxStyle.DropDownList;
                combo.Items.AddRange(style.Items.ToArray());
                combo.SelectedIndex = style.Items.IndexOf(text);
                return EndsEdit(combo, style);
            }
            if (value is double || value is decimal || value is int || value is long || style.DecimalPlaces > 0)
            {
                NumericUpDown number = new NumericUpDown();
                number.DecimalPlaces = style.DecimalPlaces;
                number.Minimum = style.Minimum;
                number.Maximum = style.Maximum;
                number.Increment = style.Increment;
                decimal current = 0m;
                if (value != null)
                {
                    try
                    {
                        current = Convert.ToDecimal(value);
                    }
                    catch (Exception)
                    {
                    }
                }
                number.Value = Math.Max(number.Minimum, Math.Min(number.Maximum, current));
                return EndsEdit(number, style);
            }
            TextBox box = new TextBox();
            box.Text = text;
            return EndsEdit(box, style);
        }

        /// <summary>The editor ends its edit through the table that owns it: Enter applies the value, Escape drops it.</summary>
        private static Control EndsEdit(Control editor, CellStyle style)
        {
            editor.KeyDown += (sender, e) =>
            {
                QuickTable owner = style.Owner;
                if ((e.KeyCode == Keys.Return || e.KeyCode == Keys.Escape) && owner != null)
                {
                    // After the key's own handling: ending the edit disposes the editor.
                    e.Handled = true;
                    owner.BeginInvoke(new Action<object>(owner.EndEdit), e.KeyCode == Keys.Return);
                }
            };
            return editor;
        }

        /// <summary>The value an editor holds (the chosen index of a list in selIndex, else -1).</summary>
        public static object GetEditorValue(Control editor, out int selIndex)
        {
            selIndex = -1;
            AccountLookup.AdvancedSymbolLookup lookup = editor as AccountLookup.AdvancedSymbolLookup;
            if (lookup != null)
                return lookup.Description;
            ComboBox combo = editor as ComboBox;
            if (combo != null)
            {
                selIndex = combo.SelectedIndex;
                com.TalnoNor.Trading.util.Utils.ComboItem chosen = combo.SelectedItem as com.TalnoNor.Trading.util.Utils.ComboItem;
                return chosen != null ? chosen.value : combo.SelectedItem;
            }
            NumericUpDown number = editor as NumericUpDown;
            if (number != null)
                return (double)number.Value;
            return editor.Text;
        }

        /// <summary>
        /// The cell is a link (kind 51: a click reports its value; the news and RSS panels' story links
        /// set it with that kind). Setting it true makes the style a link; false leaves the kind alone.
        /// </summary>
        public bool IsLink
        {
            get { return Kind == 51; }
            set { if (value) Kind = 51; }
        }

        public Action<Graphics, CellPaintEventArgs> Painter { get; set; }

        /// <summary>A renderer column's own drawing; the default runs Painter, if any.</summary>
        public virtual void DrawCell(Graphics gr, CellPaintEventArgs e)
        {
            if (Painter != null)
                Painter(gr, e);
        }
    }
}
