using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using AppSettings;
using Localization;
using Ui2;

namespace AccountLookup
{
    partial class AdvancedLookup
    {
        private bool isInitialized;
        private bool correct;
        private Dictionary<string, int> itemTextToIndexCache;
    }
}
