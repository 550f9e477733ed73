using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using App.Trees;
using Bindings2;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using Instruments2;
using Resources;
using Screens;
using LorbeVik.Cache.Instruments;
using SmartInputMode = AccountLookup.LookupInstrumentType;

namespace AccountLookup
{
    partial class AdvancedSymbolLookupDropDownForm
    {
        /// <summary>The filter box takes the focus each time the form is shown (as the other rendering of the form does);
        /// the compact symbol popup turns it off (its focusOnShow), so the typing stays in the symbol box.</summary>
        protected bool focusTextBoxOnShowingFormFlag = true;
    }
}
