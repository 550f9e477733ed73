using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;
using TradeCommon.Runtime;
using BrokerModels;
using AppPaths;
using Forms2;
using App.Grid;
using ControlLayout;
using TalnoNor.Workspaces;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading;

namespace App.ConnectionSetup
{
    /// <summary>
    /// ConfirmationScreen.ShowPopup as a delegate: the form posts the call to the main thread with it.
    /// </summary>
    public delegate void ShowPopupHandler(string title, object time, string[][] data, SessionSettings sesSettings,
        TradeHistory.DataCache2 dataCache, IInstrument reportIns, bool isTradeEvent);
}
