using System;
using System.Windows.Forms;
using System.Drawing;
using com.TalnoNor.Trading.cache;
using AccountLookup;
using RssManagement;
using Screens;

namespace App.Panels
{
    partial class TotalPanel
    {
        private static bool closeOnDeactivate;
        private static TotalPanel instance;

        /// <summary>Whether the popups close when the mouse leaves them (the trading ideas panel asks it, as this panel's
        /// OnDeactivate does).</summary>
        public static bool CloseContextMenuOnMouseLeave
        {
            get { return closeOnDeactivate; }
        }
    }
}
