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

namespace Strategies
{
    public partial class StrategyRunner
    {
        /// <summary>
        /// DateTime ticks are 100 ns each, so 1,000,000 ticks is 0.1 s: the chart redraws at most
        /// about ten times a second while bars stream in.
        /// </summary>
        private const long THROTTLE_TIME_IN_NANO_SECOND = 1 * 1000000L;
        public string ErrorMessage = null;
        /// <summary>
        /// Lazily created and not locked, so two threads reaching Instance first at the same moment
        /// could each build a runner.
        /// </summary>
        private static StrategyRunner instance = null;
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

        /// <summary>
        /// Not raised by Run itself; callers raise it through OnCompleted.
        /// </summary>
        public Action Completed;

        /// <summary>
        /// Builds the item the run works on from the loaded module, then applies the caller's
        /// property values to it.
        /// </summary>
        private StrategyItem GetStrategyBase(InputData data, ScriptModule module)
        {
            StrategyItem strat = new StrategyItem(null);
            TalnoNor.Workspaces.zd.leo(strat, module);
            strat.ltq(null, data.Properties);
            return strat;
        }

        /// <summary>
        /// Loads the script file and runs it. Indicator scripts are driven through chart history;
        /// other module types run directly. A backtest result file is written at the end. Returns
        /// false, with ErrorMessage set where known, on any failure; exceptions are reported and
        /// swallowed.
        /// </summary>
        public bool Run(InputData data)
        {
            try
            {
                // The time zone is set first so that everything loaded or computed afterwards uses
                // the caller's zone.
                ApplicationContext.TerminalContext().__n8bcef8ae2f3158f43c5dc967().__nfb9cdaed65ef3dae1a2d7ff6(data.CurrentTimeZoneId);

                if (!File.Exists(data.FileName))
                {
                    this.ErrorMessage = "Strategy file not found";
                    return false;
                }

                // Loading passes false; only container modules go through the extra step below.
                __na62eb7740ce030b4ee4dc758 moduleIo = zx.arbj.arbq;
                var module = moduleIo.__n519fb2d157432890941d6a0c(data.FileName, false);

                if (module == null)
                {
                    this.ErrorMessage = "Strategy module could not be loaded";
                    return false;
                }

                if (module is __n1cace11799bee09ce3450c8a container)
                {
                    moduleIo.__n70eb457db5e8f0eb1af64aba(container);
                }

                var si = this.GetStrategyBase(data, module);
                // Clears any error left from an earlier run, because this field is copied into
                // ErrorMessage after the run.
                zx.arbj.arbt.nzi = null;
                
                int barCount = 0;
                bool result = false;

                // All chart work is skipped when ena is null, so a run can complete without any
                // UI.
                if (ena != null)
                {
                    System.Action func = () =>
                    {
                        ena.ShowToolBar = true;
                        ena.nnc(true, module.ModuleType);
                    };

                    // The toolbar change touches Windows Forms controls, so it is marshalled to
                    // the UI thread when called from a worker.
                    if (UiHelper.MainInvokeControl?.InvokeRequired == true)
                    {
                        UiHelper.MainInvokeControl.Invoke(func);
                    }
                    else
                    {
                        func();
                    }

                    ena.nmq = si;
                    zx.arbj.lwh(ena, ena.nmq);
                    ena.nnr(ena.nmq, false);
                    ena.ykp.__n10ef7b41cdffb62dad588fc6 = __n5cc6112f3f124048d05d569a.ReadOnly;
                    // Resets the streamed bar counter, so throttled redraws start again from bar
                    // 0.
                    ena.ykp.__nc3b8b7bc2008198c4b5909ac(() => barCount = 0);
                    if (module.ModuleType == Runtime.Shared.ProjectType.IndicatorScript)
                    {
                        ena.ykp.__n446a2eb97cec9a5d9d2743aa(true, false, false);
                    }

                    // Blocks until the refresh callback sets the flag. The helper is given 100 and
                    // 10 and no result is checked, so a timeout just goes on.
                    var refreshed = false;
                    ((__nc9b6f0ddef3695a02dd242d8)ena.ykp).__n54092f05afce451823b4023a.__nea9f1bfc7a00a99e178f477b = new AppPaths.__nfb710eb974600bebb7124f48(() => refreshed = true);
                    ThreadPoolRunner.__n4f1e5ba3df22d5bd943b58ca(100, 10, false, () => refreshed);
                }

                var sw = new Stopwatch();
                sw.Start();
                // Baseline for the throttle below, in DateTime ticks rather than Stopwatch ticks.
                var lastUpdate = DateTime.Now.Ticks;

                if (module.ModuleType == Runtime.Shared.ProjectType.IndicatorScript)
                {
                    // The subscription is added on each indicator run and never removed here, so
                    // repeated runs stack handlers.
                    zx.arbj.arbt.nyo += (ind) =>
                    {
                        ind.__n1330bfb6faa6210c379f9024 += () =>
                        {
                            // Reads through Instance so the handler sees the current state if ena
                            // has since been cleared.
                            if (Instance.ena == null)
                            {
                                return;
                            }
                            var now = DateTime.Now.Ticks;
                            // Redraws only when more than the throttle interval has passed;
                            // barCount still rises on every bar, so the next redraw shows all
                            // skipped bars.
                            if (now - lastUpdate > THROTTLE_TIME_IN_NANO_SECOND)
                            {
                                Instance.ena.ykp.CheckAndSeti1(barCount);
                                ((__nc9b6f0ddef3695a02dd242d8)Instance.ena.ykp).__n64d31c99693264ba3f55bb29();
                                lastUpdate = now;
                            }
                            barCount++;
                        };
                    };

                    if (ena != null)
                    {
                        // History has to finish loading before the indicator runs, otherwise it
                        // would see no bars; the wait uses 50 and 1000.
                        var historyLoad = false;
                        ena.ykp.__n05a4f8109c1f40a47c7a333f(new AppPaths.__nfb710eb974600bebb7124f48(() => historyLoad = true));
                        ena.ykp.__n446a2eb97cec9a5d9d2743aa(false, false, false);
                        ThreadPoolRunner.__n4f1e5ba3df22d5bd943b58ca(50, 1000, false, () => historyLoad);
                        ((__nc9b6f0ddef3695a02dd242d8)ena.ykp).__n54092f05afce451823b4023a.__nea9f1bfc7a00a99e178f477b = new AppPaths.__nfb710eb974600bebb7124f48(() =>
                        {
                            ena.ykp.CheckAndSeti1(0);
                            zx.arbj.arbt.oba(module, si);
                            result = true;
                        });
                    }
                    // Runs at once as well, and result is set to true whether or not anything was
                    // produced.
                    zx.arbj.arbt.oba(module, si);
                    result = true;
                }
                else
                {
                    if (ena != null)
                    {
                        ena.nnb();
                    }
                    // For non-indicator modules the argument order is swapped and a real success
                    // flag comes back.
                    result = zx.arbj.arbt.oba(si, module);
                    if (ena != null)
                    {
                        ena.nna();
                    }
                }

                sw.Stop();
                if (ena != null)
                {
                    // Switches the run state off even when the run failed, so the UI does not stay
                    // in running mode.
                    ena.nnc(false, module.ModuleType);
                }
                this.ErrorMessage = zx.arbj.arbt.nzi;
                // Fails if there is an error text, even when the run reported success.
                if (!result || !string.IsNullOrEmpty(this.ErrorMessage))
                {
                    return false;
                }

                // Only a Strategy result produces a backtest file; any other type returns false
                // without an ErrorMessage.
                var strategy = si.lrw as Strategy.Strategy;
                if (strategy == null)
                {
                    return false;
                }
                // Elapsed time covers loading, any waits and the run itself, because the stopwatch
                // started before them.
                new Statistics.BacktestResultFile(strategy, data.SourceFileName, 0.00, 1, sw.Elapsed, "1", new ArrayList(), false, Statistics.BacktestResultFile.brr.IndicatorScript, false)
                {
                    nku = data.OutputFileName,
                    nko = si.lrq
                }.nma();
                return true;
            }
            catch (Exception e)
            {
                // Reported only; ErrorMessage is left as it was before the exception.
                com.TalnoNor.Trading.util.Utils.__n93ab36ab64f21d2f8564a0ae(e);
                return false;
            }
        }

        public void Reset()
        {
            zx.arbj.arbt.obe();
        }

        public void OnCompleted()
        {
            this.Completed?.Invoke();
        }

    }
}
