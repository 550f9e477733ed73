using System.Collections.Generic;
using System.Drawing;

namespace TableAlerts
{
    /// <summary>The colours of a colouring action, the columns it colours (or the whole row), and the columns it may choose from.</summary>
    public partial class ColoringAlert
    {
        private Color cyp;
        private Color cyq;
        private List<int> cyr;
        private List<string> cys = new List<string>();
        private bool cyt;

        /// <summary>The action colours the whole row instead of the chosen columns.</summary>
        public bool ColorWholeRow
        {
            get { return cyt; }
            set { cyt = value; }
        }

        /// <summary>The headers of the table's columns the action may colour (the settings screen hands them in).</summary>
        public List<string> ColumnHeaders
        {
            get { return cys; }
            set { cys = value; }
        }
    }
}
