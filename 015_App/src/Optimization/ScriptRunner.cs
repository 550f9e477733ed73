using System;
using System.Collections.Generic;
using System.Diagnostics;
using App.Scripting;
using Debugging;

namespace Optimization
{
    /// <summary>
    /// The builder's run, debug and optimize engine as the IDE sees it: one per builder, it holds the
    /// state of the current run (running, debugging, paused, completed), its debug session, test
    /// settings, current module and results, and tells the builder's panels what happens through its
    /// events. Stop ends a run, ContinueDebugging resumes a paused one, Reset clears everything before
    /// the back-test panels are rebuilt.
    /// </summary>
    internal partial class ScriptRunner : IDisposable
    {
        private readonly Builder.BuilderManager manager;
        private readonly DebugSession session;
        private readonly Stopwatch clock;
        private Action stateHandlers;
        private bool isRunning;
        private bool isCompleted;
        private bool disposed;

        internal ScriptRunner(Builder.BuilderManager manager)
        {
            this.manager = manager;
            session = new DebugSession();
            clock = new Stopwatch();
        }

        internal event Action<Performance.IAccountPerformItems> StrategyLoaded;
        internal event Action<Indicators.ScriptIndicator> IndicatorLoaded;
        internal event EventHandler BacktestStarted;
        internal event EventHandler BacktestFinished;
        internal event QuoteEventHandler QuoteReceived;
        /// <summary>The bars the run built for the item under test (the back tester draws them when it visualises the run).</summary>
        internal event ChartDataEventHandler ChartDataReceived;
        internal event ModuleEventHandler ModuleAdded;
        internal event ModuleEventHandler ModuleRemoved;
        internal event Action<Builder.BackTestSettings, Indicators.IScriptRuntime> ResultAdded;
        internal event Action<Builder.BackTestSettings> OptimizationFinished;
        /// <summary>Raised whenever the run starts, pauses, resumes or ends.</summary>
        internal event EventHandler StateChanged;
        /// <summary>Raised with StateChanged, for the panels that follow the trading state of the run.</summary>
        internal event EventHandler ApplicationStateChanged;
        internal event EventHandler DebugStateChanged;
        /// <summary>Raised with StateChanged: the run reported an update (the back tester panel marks its window changed).</summary>
        internal event Action Updated;
        internal event RunnerPausedHandler Paused;
        internal event ModuleLocationHandler CurrentLineChanged;
        internal event LineEventHandler LineReported;
        internal event EventHandler Finished;
        /// <summary>A text message of the run (the back tester panel listens for it).</summary>
        internal event Resources.MessageHandler MessageReceived;
        internal event EventHandler ProgramFinished;

        /// <summary>True from the start of a run until it is stopped or finishes.</summary>
        internal bool IsRunning
        {
            get { return isRunning; }
        }

        /// <summary>True once a run has ended by itself; a new run or Reset clears it.</summary>
        internal bool IsCompleted
        {
            get { return isCompleted; }
        }

        /// <summary>A run under the debugger: running with debugging enabled.</summary>
        internal bool IsDebugging
        {
            get { return isRunning && DebugEnabled; }
        }

        /// <summary>The next run is made under the debugger.</summary>
        internal bool DebugEnabled { get; set; }

        /// <summary>The next debug run pauses before the script's first statement.</summary>
        internal bool BreakOnStart { get; set; }

        /// <summary>The runner works in enterprise mode (its results need back-testing authentication to be viewed and are not imported from files); off unless set - nothing in this program sets it.</summary>
        internal bool IsEnterprise { get; set; }

        /// <summary>The strategy trades the real account, so positions stay editable while it runs.</summary>
        internal bool DirectMarketAccess { get; set; }

        /// <summary>Results are kept with the search's chromosomes instead of being listed at once: while the back tester runs walk-forward, each window's best is re-tested first.</summary>
        internal bool DeferResults
        {
            get { return manager.Tester.IsWalkForward; }
        }

        /// <summary>Set on every tick; the run recalculates and redraws its charts when it next can.</summary>
        internal bool NeedsRecalculation { get; set; }
        internal bool NeedsRedraw { get; set; }

        internal com.TalnoNor.Trading.BackTestingProgressInfo Progress { get; set; }

        /// <summary>Why the last run failed (the back tester's message); null after a run that did not fail.</summary>
        internal string ErrorMessage { get; set; }

        /// <summary>The settings of the item under test.</summary>
        internal Builder.BackTestSettings Settings { get; set; }

        /// <summary>The results of the current run.</summary>
        internal Indicators.IScriptRuntime PerformItems { get; set; }

        /// <summary>The module the run executes, the debugger's current module.</summary>
        internal Indicators.ScriptIndicator CurrentModule { get; set; }

        internal DebugSession AppState
        {
            get { return session; }
        }

        /// <summary>The walk-forward runner of the builder's back tester: it announces each step's optimized result and its re-test.</summary>
        internal WalkForwardTester WalkForward
        {
            get { return manager.Tester.WalkForward; }
        }

        /// <summary>Time the current (or last) run has taken, in TimeSpan ticks.</summary>
        internal long GetElapsedTicks()
        {
            return clock.Elapsed.Ticks;
        }

        /// <summary>
        /// A scored result of an optimization run (the strategy optimizer's, FinanceOptimizer.ProcessResult): the optimizer
        /// panel showing the runner's settings lists it (ResultAdded, with its OptimizationResult row).
        /// </summary>
        internal void AddResult(Indicators.IScriptRuntime result)
        {
            ResultAdded?.Invoke(Settings, result);
        }

        /// <summary>A running script uses the module when it is the module under test or the one the debugger is in.</summary>
        internal bool IsModuleInUse(ScriptModule2 module)
        {
            if (!isRunning || module == null)
                return false;
            string file = module.FileName;
            if (Settings != null && Settings.EditorsPanel != null && Settings.EditorsPanel.ProjectModule == module)
                return true;
            return CurrentModule != null && !string.IsNullOrEmpty(file) && string.Equals(CurrentModule.Name, System.IO.Path.GetFileNameWithoutExtension(file), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Registers (add = true) or removes a handler called whenever the debugger state changes.</summary>
        internal void RegisterStateHandler(Action handler, bool add)
        {
            if (add)
                stateHandlers += handler;
            else
                stateHandlers -= handler;
        }

        /// <summary>Resumes a run paused in the debugger with the step the session was given.</summary>
        internal void ContinueDebugging()
        {
            if (!isRunning)
                return;
            if (session.DebuggingStep == DebuggingStep.Nil || session.DebuggingStep == DebuggingStep.Pause)
                session.DebuggingStep = DebuggingStep.Continue;
            session.IsActive = false;
            OnDebugStateChanged();
            OnStateChanged();
        }

        /// <summary>
        /// A back test of the strategy module with the item's settings on the builder's back tester (its TESTER
        /// connection, the item's history replayed): the panels hear BacktestStarted, then BacktestFinished with the
        /// tested strategy as the item's result. False when the tester does not connect or the run fails.
        /// </summary>
        internal bool RunTest(Builder.BackTestSettings item, App.Scripting.ProjectModule module)
        {
            if (isRunning || item == null || module == null)
                return false;
            Settings = item;
            isRunning = true;
            isCompleted = false;
            clock.Restart();
            OnStateChanged();
            BacktestStarted?.Invoke(this, EventArgs.Empty);
            BackTester tester = manager.Tester;
            // The tester's progress is the run's progress while it runs.
            tester.ProgressIncremented += ReportProgress;
            try
            {
                isCompleted = tester.ConnectTester() && tester.RunTest(item, module);
            }
            finally
            {
                tester.ProgressIncremented -= ReportProgress;
            }
            if (!isCompleted)
                ErrorMessage = tester.pendingMessage;
            if (isCompleted)
            {
                PerformItems = item.TestedStrategy;
                item.SelectedResult = new Builder.SelectedResultInfo { PerformItems = item.TestedStrategy };
            }
            Stop();
            return isCompleted;
        }

        /// <summary>
        /// An indicator script run with the item's settings: the indicator the program's module store loads for the
        /// module becomes the run's module and the panels hear IndicatorLoaded. False when the store has no such indicator.
        /// </summary>
        internal bool RunTest(App.Scripting.ProjectModule module, Builder.BackTestSettings item)
        {
            TradeHistory.IndicatorManager store = TradeHistory.TradeApplication.Instance.TradeManager.ModuleStore;
            Indicators.ScriptIndicator indicator = module == null ? null : store.LoadByName(module.Name, module.ModuleType);
            if (indicator == null)
                return false;
            Settings = item;
            CurrentModule = indicator;
            IndicatorLoaded?.Invoke(indicator);
            return true;
        }

        /// <summary>Stops the run: the debugger is released, the clock stopped and the panels told.</summary>
        internal void Stop()
        {
            if (!isRunning)
                return;
            isRunning = false;
            clock.Stop();
            session.DebuggingStep = DebuggingStep.Stop;
            session.IsActive = false;
            OnDebugStateChanged();
            OnStateChanged();
            if (BacktestFinished != null)
                BacktestFinished(this, EventArgs.Empty);
            if (Finished != null)
                Finished(this, EventArgs.Empty);
            if (ProgramFinished != null)
                ProgramFinished(this, EventArgs.Empty);
        }

        /// <summary>Stops any run and forgets its module, results and progress (the back-test panels are rebuilt after).</summary>
        internal void Reset()
        {
            Stop();
            isCompleted = false;
            clock.Reset();
            CurrentModule = null;
            PerformItems = null;
            Progress = null;
            NeedsRecalculation = false;
            NeedsRedraw = false;
            session.Reset();
        }

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            Stop();
            stateHandlers = null;
        }

        private void OnDebugStateChanged()
        {
            if (DebugStateChanged != null)
                DebugStateChanged(this, EventArgs.Empty);
            if (stateHandlers != null)
                stateHandlers();
        }

        private void OnStateChanged()
        {
            if (StateChanged != null)
                StateChanged(this, EventArgs.Empty);
            if (ApplicationStateChanged != null)
                ApplicationStateChanged(this, EventArgs.Empty);
            if (Updated != null)
                Updated();
        }
    }
}
