using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace AccountLookup
{
    partial class GroupedMenuStrip
    {
        private string activeItemId;
        private List<MenuGroup> groups;
        private SolidBrush dotBrush;
    }
}
