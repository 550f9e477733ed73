using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Charting;
using Controls2;
using Core2;
using Instruments2;
using Parties;
using QuickTableControls;
using Resources;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

namespace App.Panels
{
    partial class AllPricePanel
    {
        private bool statusBarVisible;
        private bool linkEnabled;
        private bool toolBarVisible;
        private List<double> selectedPrices;
        private ToolStripMenuItem addLineMenuItem;
        /// <summary>The running history load (null: none; its thread, which a new load or StopLoading aborts) and
        /// the empty-table text. The panel's settings (AllPrice_Model) and instrument series (ChartDataCollection)
        /// name types declared nowhere, so they have no field here yet.</summary>
        private System.Threading.Thread loadingTask;
        private string noDataText;
    }
}
