using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace Forms2
{
    /// <summary>
    /// The settings form's editor of a choice of several items (field type 220, the items of a Charting.BoolValueOptions):
    /// a box showing how many items are
    /// checked ("[caption: ]n" and CheckedText, or NoneText), which opens the list of items with their check marks when
    /// clicked; each change of a mark updates CheckedItems, the text, and is reported through ItemsChanged.
    /// </summary>
    public class CheckedItemsEditor : UserControl
    {
        private readonly AdvancedLabel textLabel;
        private readonly ContextMenuStrip itemsMenu;
        private List<BoolValue> allItems;
        private List<BoolValue> checkedItems;
        private Dictionary<BoolValue, string> itemNames;

        public event EventHandler ItemsChanged;

        public CheckedItemsEditor(List<BoolValue> allItems, List<BoolValue> checkedItems, Dictionary<BoolValue, string> itemNames)
        {
            this.allItems = allItems ?? new List<BoolValue>();
            this.checkedItems = checkedItems ?? new List<BoolValue>();
            this.itemNames = itemNames ?? new Dictionary<BoolValue, string>();
            textLabel = new AdvancedLabel { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Cursor = Cursors.Hand };
            itemsMenu = new ContextMenuStrip();
            Controls.Add(textLabel);
            textLabel.Click += (sender, e) => ShowItems();
            UpdateText();
        }

        public List<BoolValue> AllItems
        {
            get { return allItems; }
            set { allItems = value ?? new List<BoolValue>(); }
        }

        public List<BoolValue> CheckedItems
        {
            get { return checkedItems; }
            set { checkedItems = value == null ? new List<BoolValue>() : new List<BoolValue>(value); }
        }

        public Dictionary<BoolValue, string> ItemNames
        {
            get { return itemNames; }
            set { itemNames = value ?? new Dictionary<BoolValue, string>(); }
        }

        public string Caption { get; set; }

        public string CheckedText { get; set; }

        public string NoneText { get; set; }

        public void UpdateText()
        {
            string count = checkedItems.Count == 0 ? (NoneText ?? string.Empty) : checkedItems.Count + " " + (CheckedText ?? string.Empty);
            textLabel.Text = string.IsNullOrEmpty(Caption) ? count : Caption + ": " + count;
        }

        private void ShowItems()
        {
            itemsMenu.Items.Clear();
            foreach (BoolValue item in allItems)
            {
                string name;
                if (!itemNames.TryGetValue(item, out name) || string.IsNullOrEmpty(name))
                {
                    name = item?.Value?.ToString() ?? string.Empty;
                }
                ToolStripMenuItem menuItem = new ToolStripMenuItem(name) { Checked = checkedItems.Contains(item), CheckOnClick = true, Tag = item };
                menuItem.CheckedChanged += OnItemCheckedChanged;
                itemsMenu.Items.Add(menuItem);
            }
            if (itemsMenu.Items.Count > 0)
            {
                itemsMenu.Show(this, new Point(0, Height));
            }
        }

        private void OnItemCheckedChanged(object sender, EventArgs e)
        {
            ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;
            BoolValue item = (BoolValue)menuItem.Tag;
            if (menuItem.Checked)
            {
                if (!checkedItems.Contains(item))
                {
                    checkedItems.Add(item);
                }
            }
            else
            {
                checkedItems.Remove(item);
            }
            UpdateText();
            ItemsChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
