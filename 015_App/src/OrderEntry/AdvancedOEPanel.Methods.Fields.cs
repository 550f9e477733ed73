using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using UiHelpers;

namespace OrderEntry
{
    partial class AdvancedOrderEntry
    {
        private bool isUpdatingLots;
        private bool orderTypesChanged;
    }
}
