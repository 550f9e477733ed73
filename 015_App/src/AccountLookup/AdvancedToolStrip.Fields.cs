using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using com.TalnoNor.Base.Localization;
using com.TalnoNor.Trading.util;

namespace AccountLookup
{
    partial class AdvancedToolStrip
    {
        private bool inHeaderNow;
        private List<RibbonCommand> buttons;
        private AccountLookup.ActionEventHandler ToolStripButtonClicked;
        private AccountLookup.ActionEventHandler ToolStripButtonDragged;
        private Point dragStartPoint;
        private string currentToolTip;
    }
}
