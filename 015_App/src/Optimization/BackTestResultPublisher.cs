using ScriptProcess = ProjectModel.ErrorReporter;
using TradingStrategy = Indicators.CustomColumnFactory;
using BacktestResultFile = BuilderPanels.BacktestResult;
using OptimizationTask = Optimization.FinanceOptimizer;
using Algorithm = Optimization.Algorithms.IDataSeriesSource;
using Strategy = Indicators.IScriptRuntime;
using StrategyResult = Indicators.IScriptRuntime;
using InputParameter = Bytecode.InputItem;
using HistoryManager = Builder.BuilderManager;
using ValueUtils = Bytecode.ScriptUtilities;
using ScriptRuntimeMode = ProjectModel.WatchKind;
using CashItemWindow = Statistics.CashItemWindow;
using Backtester = Optimization.BackTester;
using System;
using Statistics;
using ScriptHistory;
using ScriptModule = App.Scripting.ScriptModule;

namespace Optimization
{
    /// <summary>Manager of optimization-worker application start</summary>
    internal partial class BackTestResultPublisher : IDisposable
    {
        internal string CacheFileName
        {
            get { return this.cacheFileName; }
        }
        internal int CacheVersion
        {
            get { return this.cacheVersion;}
        }
        public System.Collections.ArrayList ResultFiles;
        private string cacheFileName;
        private int cacheVersion;
        private string strategyName;
        public bool TryCacheResult(TradingStrategy strat)
        {
            ScriptModule optModuleInfo = null;
            if (owner.ActiveScript != null)
                optModuleInfo = owner.ActiveScript.Module;
            // In batch mode the conversion is asked to create a data provider as well.
            BacktestResultFile.ConversionFlags flags = HistoryManager.Instance.Tester.IsBatchMode ? BacktestResultFile.ConversionFlags.FCreateDataProvider : BacktestResultFile.ConversionFlags.FNone;
            strategyName = BacktestResultFile.ConvertStrategyToFiles(strat, flags);
            string path = ApplicationContext.TerminalContext().Paths.DCache.Folder;
            // Starting the worker fills the cache file name and version exposed above.
            return ControlLayout.AgentClient.Instance.StartOptimizationWorker(optModuleInfo == null ? null : optModuleInfo.ExeFileName, path, ResultFiles, strategyName, out cacheFileName, out cacheVersion, optModuleInfo == null ? null : optModuleInfo.FileName);
        }//TryCacheResult(..)
        public void SaveIfSuccessful(com.TalnoNor.Trading.BackTestingResultInfo info)
        {
            // Failed backtests are not added to the optimizer.
            if (!info.Success)
                return;
            BacktestResultFile algo = new BacktestResultFile(strategyName, true, 0);
            optimizer.AddResult(algo, data);
        }//SaveIfSuccessful(..)
        public void Dispose()
        {
            this.data = null;
            this.owner = null;
            this.optimizer = null;
        }//Dispose()
        public BackTestResultPublisher()
        {
        }
    }//BackTestResultPublisher
}//namespace
