/*
 * Runs one strategy or indicator module from a file as a backtest and writes the result to a
 * report file. Run sets the time zone, loads and builds the module through the BuilderManager
 * solution, and creates the test item. It then prepares the ena chart when one exists, runs the
 * test through BuilderManager's Runner and, on success, saves a BacktestResultFile. Indicators
 * redraw the chart from update events while they run, and strategies run with the chart's delay
 * control switched off. ErrorMessage holds the last failure text.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using com.TalnoNor.Trading;
using ControlLayout;
using ScriptHistory;
using __n769bd89d87ef98146d31cb91;
using __n7c02b70b3376f1deba9be1e3;
using __nace610bb5dc23c8bbc321a66;
using StrategyItem = Builder.BackTestSettings;
using ScriptModule = App.Scripting.ProjectModule;
using __na62eb7740ce030b4ee4dc758 = App.Scripting.Solution;
using __n1cace11799bee09ce3450c8a = App.Scripting.ScriptModule2;
using BacktestResultFile = BuilderPanels.BacktestResult;

namespace Strategies
{
    public partial class StrategyRunner
    {
        /// <summary>
        /// This is compared against differences of DateTime.Now.Ticks, which count 100 ns units, so
        /// 1,000,000 means 0.1 seconds between chart redraws.
        /// </summary>
        private const long THROTTLE_TIME_IN_NANO_SECOND = 1 * 1000000L;
        public string ErrorMessage = null;
        private static StrategyRunner instance = null;
        /// <summary>
        /// Created on first access and reused afterwards, so ErrorMessage and Completed are shared
        /// by every caller.
        /// </summary>
        public static StrategyRunner Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new StrategyRunner();
                }
                return instance;
            }
        }

        public Action Completed;

        /// <summary>
        /// Creates a test item with a fresh process for the module, then applies the input
        /// properties to it.
        /// </summary>
        private StrategyItem GetStrategyBase(InputData data, ScriptModule module)
        {
            StrategyItem strat = new StrategyItem(null);
            strat.ActiveProcess = Builder.BuilderManager.Instance.Tester.CreateProcess(module, false);
            strat.ApplyProperties(null, data.Properties);
            return strat;
        }

        public bool Run(InputData data)
        {
            try
            {
                AppContext.Instance.GetSettings().SetTimeZone(data.CurrentTimeZoneId);

                if (!File.Exists(data.FileName))
                {
                    this.ErrorMessage = "Strategy file not found";
                    return false;
                }

                __na62eb7740ce030b4ee4dc758 moduleIo = Builder.BuilderManager.Instance.Solution;
                var module = moduleIo.AddModule(data.FileName, false);

                if (module == null)
                {
                    this.ErrorMessage = "Strategy module could not be loaded";
                    return false;
                }

                if (module is __n1cace11799bee09ce3450c8a container)
                {
                    // Only a module of this type is built, and GetResult blocks until the build
                    // task finishes, before the test item is created.
                    moduleIo.BuildAsync(container).GetAwaiter().GetResult();
                }

                var si = this.GetStrategyBase(data, module);
                // Cleared so that the check after the test reads only errors raised during this
                // run.
                Builder.BuilderManager.Instance.Runner.ErrorMessage = null;
                
                int barCount = 0;
                bool result = false;

                if (ena != null)
                {
                    System.Action func = () =>
                    {
                        ena.ShowToolBar = true;
                        ena.OnBacktestingStateChanged(true, module.ModuleType);
                    };

                    // Toolbar changes are sent to the UI thread through Invoke when called from
                    // another thread; otherwise they run directly.
                    if (UiHelper.MainInvokeControl?.InvokeRequired == true)
                    {
                        UiHelper.MainInvokeControl.Invoke(func);
                    }
                    else
                    {
                        func();
                    }

                    ena.testItem = si;
                    Builder.BuilderManager.Instance.ApplyChartSettings(ena, ena.testItem);
                    ena.SetTestItem(ena.testItem, false);
                    ena.Chart.AccessMode = Charting.ChartAccessMode.ReadOnly;
                    // barCount is a captured local that the Updated handler below also uses; it
                    // resets each time the chart starts loading history.
                    ena.Chart.LoadHistoryNewStarted += () => barCount = 0;
                    if (module.ModuleType == Runtime.Shared.ProjectType.Indicator)
                    {
                        ena.Chart.ReloadChart(true, false, false);
                    }

                    var refreshed = false;
                    ena.Chart.AddRefreshCallback(() => refreshed = true);
                    // Blocks in ThreadPool2.WaitUntil with the refreshed flag as its condition.
                    Core2.ThreadPool2.WaitUntil(100, 10, false, () => refreshed);
                }

                var sw = new Stopwatch();
                sw.Start();
                var lastUpdate = DateTime.Now.Ticks;

                if (module.ModuleType == Runtime.Shared.ProjectType.Indicator)
                {
                    // Handlers are attached on every Indicator run. Each update adds one to
                    // barCount, and the chart is redrawn only when more than the throttle has
                    // passed since lastUpdate. For example, updates 0.04 s apart redraw on about
                    // every third update.
                    Builder.BuilderManager.Instance.Runner.IndicatorLoaded += (ind) =>
                    {
                        ind.Updated += (sender, e) =>
                        {
                            if (Instance.ena == null)
                            {
                                return;
                            }
                            var now = DateTime.Now.Ticks;
                            if (now - lastUpdate > THROTTLE_TIME_IN_NANO_SECOND)
                            {
                                Instance.ena.Chart.CheckAndSeti1(barCount);
                                Instance.ena.Chart.RequestRedraw();
                                lastUpdate = now;
                            }
                            barCount++;
                        };
                    };

                    if (ena != null)
                    {
                        var historyLoad = false;
                        // Reloads the chart and waits for its loaded callback. It then registers a
                        // refresh callback that resets the chart and runs the test again.
                        ena.Chart.SubscribeLoaded(() => historyLoad = true);
                        ena.Chart.ReloadChart(false, false, false);
                        Core2.ThreadPool2.WaitUntil(50, 1000, false, () => historyLoad);
                        ena.Chart.AddRefreshCallback(() =>
                        {
                            ena.Chart.CheckAndSeti1(0);
                            Builder.BuilderManager.Instance.Runner.RunTest(module, si);
                            result = true;
                        });
                    }
                    // Runs the test directly whether or not a chart exists, and sets result to
                    // true without a return value to check.
                    Builder.BuilderManager.Instance.Runner.RunTest(module, si);
                    result = true;
                }
                else
                {
                    if (ena != null)
                    {
                        // Delay control is off only while the strategy test runs and is turned
                        // back on right after.
                        ena.DisableDelayControl();
                    }
                    result = Builder.BuilderManager.Instance.Runner.RunTest(si, module);
                    if (ena != null)
                    {
                        ena.EnableDelayControl();
                    }
                }

                sw.Stop();
                if (ena != null)
                {
                    ena.OnBacktestingStateChanged(false, module.ModuleType);
                }
                this.ErrorMessage = Builder.BuilderManager.Instance.Runner.ErrorMessage;
                // The run fails if RunTest reported failure or left an error message, even when
                // result is true.
                if (!result || !string.IsNullOrEmpty(this.ErrorMessage))
                {
                    return false;
                }

                // Only a tested strategy that exposes account performance items can be saved;
                // otherwise Run returns false.
                var strategy = si.TestedStrategy as Performance.IAccountPerformItems;
                if (strategy == null)
                {
                    return false;
                }
                // The saved elapsed time comes from the Stopwatch, which starts after chart
                // preparation and stops after the test run.
                new BacktestResultFile(strategy, data.SourceFileName, 0.00, 1, sw.Elapsed, "1", new ArrayList(), false, BacktestResultFile.StorageLocation.Reports, false)
                {
                    SaveFileName = data.OutputFileName,
                    IndicatorsElement = si.IndicatorsInfo
                }.Save();
                return true;
            }
            catch (Exception e)
            {
                // ErrorMessage is not updated here, so it keeps the value it had before the
                // exception.
                com.TalnoNor.Trading.util.Utils.LogException(e);
                return false;
            }
        }

        public void Reset()
        {
            Builder.BuilderManager.Instance.Runner.Reset();
        }

        public void OnCompleted()
        {
            // Completed is raised only if a handler is attached. Run never calls this method
            // itself.
            this.Completed?.Invoke();
        }

    }
}
