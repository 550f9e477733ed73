using System.Windows.Forms;

namespace BuilderPanels
{
    /// <summary>
    /// A watch row waiting to be re-evaluated: the grid row, the variable name in it and whether a
    /// changed value is coloured.
    /// </summary>
    internal class WatchItem
    {
        private readonly DataGridViewRow row;
        private readonly string name;
        private readonly bool updateColor;

        internal WatchItem(DataGridViewRow row, string name, bool updateColor)
        {
            this.row = row;
            this.name = name;
            this.updateColor = updateColor;
        }

        internal DataGridViewRow Row
        {
            get { return row; }
        }

        internal string Name
        {
            get { return name; }
        }

        internal bool UpdateColor
        {
            get { return updateColor; }
        }
    }
}
