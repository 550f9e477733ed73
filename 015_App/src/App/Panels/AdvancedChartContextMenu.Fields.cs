using Charting;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace App.Panels
{
    partial class AdvancedChartContextMenu
    {
        private bool isPendingAssign;
        private static AdvancedChartContextMenu instance;
        private static List<Menus.MenuItem> menuEntries;
    }
}
