using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using AccountSelection;
using Accounts;
using OrderEntry2;
using Resources;
using Core2;
using Instruments2;
using ITableItem2;
using QuickTableControls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;

namespace AlertActions
{
    partial class AlertBaseManager
    {
        private QuickTable alertsTable;
        private AdvancedLabel alertsLabel;
        private AdvancedButton butAddAlert;
        private System.ComponentModel.IContainer components;
        private string labelText;
        private string buttonTooltip;
        private string headerTitle;
        private Bitmap image_Default;
        private Bitmap image_Hover;
    }
    partial class AlertRow
    {
        private static int itemCounter;
        internal OrderTypes.Alert alert;
        private string itemId;
    }
}
