using AccountLookup;
using App.Trees;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Core2;
using Instruments2;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace SymbolLookup
{
    partial class SymbolLookupForm
    {
        /// <summary>Whether the form's filter box takes the focus when the form is shown (the base's focusTextBoxOnShowingFormFlag).</summary>
        private bool focusOnShow
        {
            get { return focusTextBoxOnShowingFormFlag; }
            set { focusTextBoxOnShowingFormFlag = value; }
        }
    }
}
