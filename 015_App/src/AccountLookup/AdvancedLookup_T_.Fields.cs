using com.TalnoNor.Trading.controls.AdvancedStyle;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Controls2;

namespace AccountLookup
{
    partial class AdvancedLookup<T>
    {
        private bool itemsUpdating;
        private bool isMultiSelected;
        private bool allowMultySelect;
        private bool allowEmptySelection;
        private bool useAllItem;
        private Dictionary<string, int> itemIndexCache;
    }
}
