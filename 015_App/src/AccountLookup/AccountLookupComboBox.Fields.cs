using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using App.Panels;
using App.Trees;
using Bindings2;
using Controls2;
using Instruments2;
using Resources;
using Screens;
using TextSearch.Filters;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;

namespace AccountLookup
{
    partial class AccountLookupComboBox<T>
    {
        private bool DrawThemeFooter;
    }
}
