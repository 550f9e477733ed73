using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using OrderEntry2;

namespace Screens
{
    /// <summary>
    /// The detail quote's customizer: a modal list of the quote's entries, each with a check box
    /// (shown or not) and moved up or down to set its place. OK hands back copies of the cells in
    /// the new order, the shown ones laid out anew column by column on the quote's rows (as many
    /// rows as it shows, at most maxRows; no more entries can be ticked than maxColumns such
    /// columns hold); Cancel hands back null and the quote keeps its cells. The empty cells (free
    /// slots) are not listed and are left out of the result.
    /// </summary>
    public static class DetailQuoteCustomizer
    {
        public static List<DetailQuoteCell> Customize(List<DetailQuoteCell> items, int visibleRows, int visibleColumns, int maxColumns, int maxRows, int mode)
        {
            if (items == null)
            {
                return null;
            }
            int rows = Math.Max(1, visibleRows > 0 ? Math.Min(visibleRows, maxRows > 0 ? maxRows : visibleRows) : (maxRows > 0 ? maxRows : 1));
            int capacity = maxColumns > 0 ? maxColumns * rows : int.MaxValue;
            var cells = new List<DetailQuoteCell>();
            foreach (DetailQuoteCell cell in items)
            {
                if (cell != null && !cell.IsEmpty)
                {
                    cells.Add((DetailQuoteCell)cell.CloneCell());
                }
            }
            using (var form = new Form())
            using (var list = new CheckedListBox())
            using (var up = new Button())
            using (var down = new Button())
            using (var ok = new Button())
            using (var cancel = new Button())
            {
                form.Text = Charting.Localization2.Translate("panel.detail.Customize");
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterParent;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                form.ShowInTaskbar = false;
                form.ClientSize = new Size(320, 360);
                list.SetBounds(10, 10, 210, 340);
                list.CheckOnClick = true;
                foreach (DetailQuoteCell cell in cells)
                {
                    list.Items.Add(new Entry(cell), cell.Quote.Visible);
                }
                list.ItemCheck += (s, e) =>
                {
                    if (e.NewValue == CheckState.Checked && e.CurrentValue != CheckState.Checked && list.CheckedItems.Count >= capacity)
                    {
                        e.NewValue = CheckState.Unchecked;
                    }
                };
                up.SetBounds(230, 10, 80, 26);
                up.Text = "\u25B2";
                up.Click += (s, e) => Move(list, -1);
                down.SetBounds(230, 42, 80, 26);
                down.Text = "\u25BC";
                down.Click += (s, e) => Move(list, 1);
                ok.SetBounds(230, 292, 80, 26);
                ok.Text = Charting.Localization2.Translate("general.messageBox.ok");
                ok.DialogResult = DialogResult.OK;
                cancel.SetBounds(230, 324, 80, 26);
                cancel.Text = Charting.Localization2.Translate("general.messageBox.cancel");
                cancel.DialogResult = DialogResult.Cancel;
                form.Controls.AddRange(new Control[] { list, up, down, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                if (form.ShowDialog(Form.ActiveForm) != DialogResult.OK)
                {
                    return null;
                }
                var result = new List<DetailQuoteCell>();
                int shown = 0;
                for (int i = 0; i < list.Items.Count; i++)
                {
                    DetailQuoteCell cell = ((Entry)list.Items[i]).Cell;
                    bool visible = list.GetItemChecked(i);
                    cell.Quote.Visible = visible;
                    if (visible)
                    {
                        cell.Quote.Column = shown / rows;
                        cell.Quote.Row = shown % rows;
                        shown++;
                    }
                    result.Add(cell);
                }
                return result;
            }
        }

        private static void Move(CheckedListBox list, int step)
        {
            int index = list.SelectedIndex;
            int target = index + step;
            if (index < 0 || target < 0 || target >= list.Items.Count)
            {
                return;
            }
            object item = list.Items[index];
            bool isChecked = list.GetItemChecked(index);
            list.Items.RemoveAt(index);
            list.Items.Insert(target, item);
            list.SetItemChecked(target, isChecked);
            list.SelectedIndex = target;
        }

        private sealed class Entry
        {
            public Entry(DetailQuoteCell cell)
            {
                Cell = cell;
            }

            public DetailQuoteCell Cell { get; }

            public override string ToString()
            {
                string text = Cell.Quote.Text;
                return string.IsNullOrEmpty(text) ? Cell.Quote.Key : text.TrimEnd(':');
            }
        }
    }
}
