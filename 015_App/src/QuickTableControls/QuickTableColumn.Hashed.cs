using System.Drawing;

namespace QuickTableControls
{
    public partial class QuickTableColumn
    {
        /// <summary>The column can be sorted on (= AllowSorting), under the name the check-box list uses.</summary>
        public bool AllowSort
        {
            get { return AllowSorting; }
            set { AllowSorting = value; }
        }

        /// <summary>The column's text colour under its hashed name (= ForeColor).</summary>
        public Color avxu
        {
            get { return ForeColor; }
            set { ForeColor = value; }
        }
    }
}
