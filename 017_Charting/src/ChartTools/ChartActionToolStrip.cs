using System;
using System.Windows.Forms;

namespace ChartTools
{
    /// <summary>
    /// The program's popup menu: its owner fills it (Prepare handlers) right before it opens, and
    /// the helpers every menu uses to tidy its separators, tooltips and texts.
    /// </summary>
    public class ChartActionToolStrip : ContextMenuStrip
    {
        private EventHandler prepare;

        public ChartActionToolStrip()
        {
            ShowItemToolTips = true;
        }

        /// <summary>
        /// The tables' names: the menu is offered while IsShown (it does not open otherwise), its
        /// owners add their items in Shown as it opens, and ResetItems drops the items so the next
        /// opening fills it anew.
        /// </summary>
        public bool IsShown { get; set; } = true;

        public event EventHandler Shown;

        public void ResetItems()
        {
            Items.Clear();
        }

        protected override void OnOpening(System.ComponentModel.CancelEventArgs e)
        {
            if (!IsShown)
            {
                e.Cancel = true;
                return;
            }
            Shown?.Invoke(this, EventArgs.Empty);
            // A menu that no owner filled does not open (the table's own empty strip, which only takes
            // the control's context-menu message).
            if (Items.Count == 0)
            {
                e.Cancel = true;
                return;
            }
            base.OnOpening(e);
        }

        public void AddPrepareHandler(EventHandler handler)
        {
            prepare += handler;
        }

        public void RemovePrepareHandler(EventHandler handler)
        {
            prepare -= handler;
        }

        /// <summary>Lets the owners set up the items (visibility, checks) before the menu shows.</summary>
        public void OnPrepare()
        {
            EventHandler handler = prepare;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>Hides the separators that would show first, last or next to another one among the visible items.</summary>
        public static void UpdateSeparators(ToolStripItemCollection items)
        {
            ToolStripItem lastVisible = null;
            foreach (ToolStripItem item in items)
            {
                if (item is ToolStripSeparator)
                {
                    item.Available = lastVisible != null && !(lastVisible is ToolStripSeparator);
                    if (item.Available)
                        lastVisible = item;
                }
                else if (item.Available)
                {
                    lastVisible = item;
                }
            }
            if (lastVisible is ToolStripSeparator)
                lastVisible.Available = false;
        }

        /// <summary>Items without a tooltip show their text as tooltip.</summary>
        public static void UpdateTooltips(ToolStripItemCollection items)
        {
            foreach (ToolStripItem item in items)
            {
                if (string.IsNullOrEmpty(item.ToolTipText))
                    item.ToolTipText = item.Text;
            }
        }

        /// <summary>Items whose Tag is a text key take the text of that key in the current language.</summary>
        public static void LocalizeItems(ToolStripItemCollection items)
        {
            foreach (ToolStripItem item in items)
            {
                string key = item.Tag as string;
                if (!string.IsNullOrEmpty(key))
                    item.Text = Charting.Localization2.Translate(key);
                ToolStripMenuItem menuItem = item as ToolStripMenuItem;
                if (menuItem != null && menuItem.HasDropDownItems)
                    LocalizeItems(menuItem.DropDownItems);
            }
        }

        /// <summary>Sets up a menu bar's items once: texts in the current language, tidy separators.</summary>
        public static void Initialize(ToolStripItemCollection items)
        {
            LocalizeItems(items);
            UpdateSeparators(items);
        }
    }
}
