using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using App.Grid;
using OrderEntry;
using BrokerModels;
using Theming;
using AppPaths;
using Forms2;
using ToolTips;
using TradingEnums;
using PositionModels;
using com.TalnoNor.Trading.util;
using ColumnCell = QuickTableControls.QuickTableCell;

namespace GridCellEditors
{
    partial class ColumnCells
    {
        private ConcurrentDictionary<int, ColumnCell> cells;
        private ITableItem gridItem;
    }
}
