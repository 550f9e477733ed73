using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using AccountDetails;
using CommonControls;
using Globals;
using Orders2;
using App.Shared;

namespace OrderEntry
{
    partial class AdvancedOrderEntry
    {
        private bool updatingTif;
        private bool dialogMode;
    }
}
