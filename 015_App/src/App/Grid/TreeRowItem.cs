/*
 * Holds the state of one tree entry: a title, expand and selection flags, and header, content and
 * footer grid rows. Each new entry starts visible and enabled.
 */
namespace App.Grid {
    using com.TalnoNor.Trading.gui.panel;
    using System.Windows.Forms;

    public class TreeRowItem
    {
        public string Title;

        public bool IsExpanded;

        public bool IsSelected;

        public DataGridViewRow HeaderRow;

        public DataGridViewRow ContentRow;

        public DataGridViewRow FooterRow;

        public bool IsVisible = true;

        public bool IsEnabled = true;

        public string ItemId = "";

        public TreeRowItem(string itemId)
        {
            this.ItemId = itemId;
        }
    }
}
