using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

using com.TalnoNor.Trading.util;
using ComboItem = com.TalnoNor.Trading.util.Utils.ComboItem;

namespace BuilderPanels
{
    /// <summary>
    /// Shows one optimization result as a list of name / value pairs (the optimizer panel's "Export inputs": the
    /// selected row's visible columns, its inputs among them), and saves the list as a text file, one
    /// "name: value" line each, under the name offered.
    /// </summary>
    internal class ResultViewDialog : Form
    {
        private readonly List<ComboItem> items;
        private readonly string fileName;
        private readonly ListView list;

        private ResultViewDialog(List<ComboItem> items, bool editable, string fileName)
        {
            this.items = items;
            this.fileName = fileName;
            Text = fileName;
            StartPosition = FormStartPosition.CenterParent;
            Size = new Size(420, 480);
            MinimizeBox = false;
            ShowInTaskbar = false;

            list = new ListView();
            list.View = View.Details;
            list.FullRowSelect = true;
            list.GridLines = true;
            list.LabelEdit = editable;
            list.Dock = DockStyle.Fill;
            list.Columns.Add("Name", 200);
            list.Columns.Add("Value", 180);
            foreach (ComboItem item in items)
            {
                list.Items.Add(new ListViewItem(new string[] { item.Text, item.value == null ? "" : item.value.ToString() }));
            }

            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Height = 36;
            Button close = new Button();
            close.Text = "Close";
            close.DialogResult = DialogResult.Cancel;
            Button save = new Button();
            save.Text = "Save...";
            save.Click += OnSave;
            buttons.Controls.Add(close);
            buttons.Controls.Add(save);
            CancelButton = close;

            Controls.Add(list);
            Controls.Add(buttons);
        }

        /// <summary>Shows the pairs (editable: the names may be edited in place) with the file name offered for saving.</summary>
        internal static void ShowList(List<ComboItem> items, bool editable, string fileName)
        {
            using (ResultViewDialog dialog = new ResultViewDialog(items, editable, fileName))
            {
                dialog.ShowDialog();
            }
        }

        private void OnSave(object sender, EventArgs e)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
                dialog.FileName = fileName;
                dialog.DefaultExt = "txt";
                dialog.AddExtension = true;
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                try
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (ListViewItem item in list.Items)
                    {
                        sb.AppendLine(item.SubItems[0].Text + ": " + item.SubItems[1].Text);
                    }
                    File.WriteAllText(dialog.FileName, sb.ToString(), Encoding.UTF8);
                }
                catch (Exception ex)
                {
                    Utils.LogException(ex);
                }
            }
        }
    }
}
