using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using App.Panels;
using Bindings2;
using Cells;
using Controls2;
using Core2;
using Instruments2;
using OrderEntry2;
using Resources;
using Screens;
using TableItems;
using App.Shared;

namespace OrderEntry
{
    partial class AdvancedOrderEntry
    {
        private bool _updatingTifButtons;
        protected SlTpControl _slTpPanel;
        private System.ComponentModel.IContainer components;
    }
}
