using BacktestResultFile = BuilderPanels.BacktestResult;
using OptimizationTask = Optimization.FinanceOptimizer;
using System;
using System.Xml;
using System.IO;
using System.Linq;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Runtime.Script;
using Runtime.Shared;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using LorbeVik.Cache.Routes;
using LorbeVik.Cache.Instruments;
using App.Grid;
using App.Trading.Ui;
using AppPaths;
using BarData = Charting3;
using BrokerModels;
using BrokerResponses;
using DebugVisualization;
using ScriptHistory;
using Statistics;
using TerminalCore;
using ScriptRuntime;
using Projects;
using Debugging;
using Scripting;
using Algorithms;
using Messages;
using TradingGateway;
using LargeData;
using Caching;
using Storage;
using ScriptModule = App.Scripting.ProjectModule;
using ProjectModule = App.Scripting.ProjectModule;
using CSharpModule = App.Scripting.CSharpModule;
using TesterHost = Builder.BuilderManager;
using StrategyItem = Builder.BackTestSettings;
using TradingStrategy = Indicators.CustomColumnFactory;
using ScriptInstance = Indicators.ScriptIndicator;
using ScriptProcess = ProjectModel.ErrorReporter;
using CashItem = Charting3.ChartHost;
using CashItemWindow = Statistics.CashItemWindow;
using QuoteCache = TradeHistory.QuoteCache;
using CacheManager = TradeHistory.TradingDataManager;
using IEmulatorHost = TradingGateway.IEmulatorAware;
using TradeServerEmulator = App.IxmevoHistory.EmulatorHandle;
using ExecutionMode = ProjectModel.WatchKind;
using TestConnection = Connections.VendorConnection;
using ConnectionState = Connections.ConnectionState;
using IVendor = Connections.TradeSession;
using IVendorChannel = Connections.ConnectionEndpoint;
using ServerConnection = Connections.ConnectionEndpoint;
using TestDataRequest = App.IxmevoHistory.Query;
using UpdateSettingsRequest = App.IxmevoHistory.VendorOptionsMessage;
using TestSettingsRequest = App.IxmevoHistory.ServerPropsMessage;
using ConnectMessage = App.IxmevoHistory.ConnectMessage;
using EmulationClock = App.IxmevoHistory.EmulationClock;
using StopTestingRequest = App.IxmevoHistory.StopTestingRequest;
using QuotePack = Charting.QuoteSnapshot;
using AssetMessage = App.Alerts.AssetTypeMessage;
using TesterWorkspace = RssManagement.AppContext;
using LoadResult = ProjectModel.ConnectionMode;
using DocumentVariantTwo = BuilderPanels.BuilderBackTesterPanel;
using IMainChart = Charting.IChartHost;
using ScriptPhase = Indicators.ScriptPhase;
using BreakpointInfo = ProjectModel.CodeLocation;
using DataSnapshotProvider = ProjectModel.MethodLookupHandler;
using ProjectHost = App.Scripting.Solution;
using ScriptContext = ScriptEngine.ScriptContext;
using IChartIndicator = Indicators.IScriptItem;
using ProjectEventHandler = App.Scripting.NotifyEventHandler;
using ProjectEventArgs = App.Scripting.ModuleEventArgs;

namespace Optimization
{
    using Localization = global::Localization.Localizer;
    /// <summary>
    /// Steps of a back test that rest on parts of the terminal not in this build: the builder's
    /// connection settings, module preparation and the indicator settings store.
    /// </summary>
    internal partial class BackTester
    {
        partial void ApplyTesterConnectionSettings()
        {
            appContext.ApplyConnectionSettings(builderSettings.ConnectionSettings);
        }

        partial void ApplyIndicatorSettings()
        {
            if (currentProcess != null)
            {
                if (currentProcess.GetSettingsKey() != null)
                {
                    if (currentProcess.GetProjectType() == ProjectType.Indicator)
                    {
                        IndicatorSettingsStore.Instance().Apply(currentProcess.GetSettingsKey(), (ISettingsGroup)(Strategy.ScriptInstance)(object)currentProcess);
                    }
                }
            }
        }

        partial void PrepareModule(ScriptModule testMod)
        {
            var cscriptModule = testMod as CSharpModule;
            if (cscriptModule != null)
            {
                cscriptModule.Prepare();
            }
        }
    }
}
