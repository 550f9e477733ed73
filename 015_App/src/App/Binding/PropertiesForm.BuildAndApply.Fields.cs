using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace App.Binding
{
    partial class PropertiesForm
    {
        private bool applied;
        private bool hasChanges;
    }
}
