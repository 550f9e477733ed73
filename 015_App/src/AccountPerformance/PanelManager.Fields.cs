using System;
using System.Collections.Generic;
using AppPaths;
using App.Trading.Ui;
using BrokerMessageKind;
using BrokerModels;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons.external;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using OrderEntry;
using OrderSupport;
using PortfolioManagement;
using Positions;
using Reports;
using Scripting;
using ScriptHistory;
using TalnoNor.Workspaces;
using Trading.Plugins;

namespace AccountPerformance
{
    partial class PanelManager
    {
        private AppContext app;
    }
}
