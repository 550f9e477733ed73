/*
 * Runs one strategy backtest on a worker thread and records the outcome on a runner object. The
 * agent run starts on the UI thread. The worker then polls the agent every 500 ms, going back to
 * the UI thread for each query, until the result reports Finished. Afterwards the result file is
 * loaded if it exists, Succeeded is set, and errors are shown in message boxes. IsRunning and
 * WorkerThread are cleared in a finally block.
 */
namespace TalnoNor.Workspaces {
    using com.TalnoNor.Trading;
    using com.TalnoNor.Trading.util;
    using Statistics;
    using System;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;

    public partial class BacktestRunner
    {
        public Thread WorkerThread;

        public bool IsRunning;

        public BackTestingProgressInfo ProgressInfo;

        public bool Succeeded;

        /// <summary>
        /// obj must be an object[] holding a strategy item, a script module and a BacktestRunner,
        /// in that order, and any other shape throws on the casts before the try. Status is written
        /// to that runner, not to this instance.
        /// </summary>
        public void RunBacktest(object obj)
        {
            ScriptHistory.StrategyItem item = (ScriptHistory.StrategyItem)((object[])obj)[0];
            __n7c02b70b3376f1deba9be1e3.ScriptModule module = (__n7c02b70b3376f1deba9be1e3.ScriptModule)((object[])obj)[1];
            BacktestRunner runner = (BacktestRunner)((object[])obj)[2];
            string backtestingID = null;
            int removeAgentHandleID = -1;
            BackTestingResultInfo backtestingResult = null;
            try
            {
                if (item.lrv != null)
                {
                    item.lrv.VisualizeBacktesting = false;
                }
                ScriptHistory.zx.arbj.lxf(AppPaths.__n9fbaf970defc174384f76eb3.__ndaf4b8d37eedb4ea1d85f50e("builder.Tester.Testing strategy") + " '" + module.Name + "...");
                string resultFileName = ((__n7c02b70b3376f1deba9be1e3.__n1cace11799bee09ce3450c8a)module).__naf8732cc0e0f5ef31155395f();
                // Deleted first so that a file left by an earlier run is not read below as this
                // run's result.
                if (File.Exists(resultFileName))
                {
                    File.Delete(resultFileName);
                }
                // Invoke waits for the UI thread, and the lambda assigns the captured locals, so
                // backtestingID and removeAgentHandleID are set before polling starts. A false
                // return shows a message, but the method still continues.
                ControlLayout.UiHelper.MainInvokeControl.Invoke(new MethodInvoker(delegate ()
                {
                    if (!ControlLayout.AgentClient.aqfs.fwf(module.ExeFileName, __nace610bb5dc23c8bbc321a66.ApplicationContext.TerminalContext().__n01dfe710683c3796b364e396.DCache.__nc60567e3bdd54ff38950f029, item.Properties, resultFileName, out backtestingID, out removeAgentHandleID, module.FileName))
                    {
                        App.Trading.Ui.MessageBoxHelper.adfv(AppPaths.__n9fbaf970defc174384f76eb3.__ndaf4b8d37eedb4ea1d85f50e("builder.failRunAgent"), AppPaths.PlacementInfo.__nabcafdd0373c73de9ea053aa());
                    }
                }));
                // A null reply before any result keeps the loop waiting. A null reply after a
                // result throws, and Control.Invoke rethrows that exception on this worker thread,
                // where the general catch handles it.
                MethodInvoker method = new MethodInvoker(delegate ()
                {
                    BackTestingResultInfo resultInfo = ControlLayout.AgentClient.aqfs.fwh(backtestingID, removeAgentHandleID);
                    if (backtestingResult != null && resultInfo == null)
                    {
                        throw new Exception("Connection with ScriptAgent was lost!");
                    }
                    backtestingResult = resultInfo;
                });
                // If the handle is -1 and there is no connected Remote agent, no polling happens,
                // backtestingResult stays null and the run counts as failed below.
                if (removeAgentHandleID != -1 || (MainForm.kxb.aqzg == ConnectionState.Connected && MainForm.kxb.aqzf == AgentMode.Remote))
                {
                    while (backtestingResult == null || !backtestingResult.Finished)
                    {
                        Thread.Sleep(500);
                        ControlLayout.UiHelper.MainInvokeControl.Invoke(method);
                        if (backtestingResult != null && backtestingResult.progressInfo != null)
                        {
                            runner.ProgressInfo = backtestingResult.progressInfo;
                        }
                    }
                    // A found file is loaded even when ErrorMsg is set, and that error is still
                    // shown below. The not-found message appears only when there is neither a file
                    // nor an error.
                    if (File.Exists(resultFileName))
                    {
                        BacktestResultFile resultFile = new BacktestResultFile(resultFileName, false, 0);
                        runner.lga = resultFile;
                        resultFile.arfg = true;
                    }
                    else if (string.IsNullOrEmpty(backtestingResult.ErrorMsg))
                    {
                        Utils.__n93ab36ab64f21d2f8564a0ae("Fail to find backtesting result file.", new object[0]);
                        App.Trading.Ui.MessageBoxHelper.adfv(AppPaths.__n9fbaf970defc174384f76eb3.__ndaf4b8d37eedb4ea1d85f50e("builder.failToFindResultFile"), AppPaths.PlacementInfo.__nabcafdd0373c73de9ea053aa());
                    }
                }
                runner.Succeeded = (backtestingResult != null && backtestingResult.Success);
                // An error message overrides Success. A null result logs an empty message and
                // shows no message box.
                if (backtestingResult == null || !string.IsNullOrEmpty(backtestingResult.ErrorMsg))
                {
                    runner.Succeeded = false;
                    string errorMsg = backtestingResult != null ? backtestingResult.ErrorMsg : null;
                    Utils.__n93ab36ab64f21d2f8564a0ae("Backtesting failed with message: " + errorMsg, new object[0]);
                    if (!string.IsNullOrEmpty(errorMsg))
                    {
                        App.Trading.Ui.MessageBoxHelper.adfv(errorMsg, AppPaths.PlacementInfo.__nabcafdd0373c73de9ea053aa());
                    }
                }
            }
            catch (ThreadAbortException)
            {
                // The runtime re-raises ThreadAbortException after this handler, so the finally
                // block runs but the UI refresh after it does not.
                MainForm.kxb.Invoke(new MethodInvoker(delegate ()
                {
                    if (backtestingID != null)
                    {
                        ControlLayout.AgentClient.aqfs.fwi(backtestingID, removeAgentHandleID);
                    }
                }));
                runner.Succeeded = false;
            }
            catch (Exception ex)
            {
                Utils.__n93ab36ab64f21d2f8564a0ae(ex);
                runner.IsRunning = false;
                MainForm.kxb.Invoke(new MethodInvoker(delegate ()
                {
                    if (backtestingID != null)
                    {
                        ControlLayout.AgentClient.aqfs.fwi(backtestingID, removeAgentHandleID);
                    }
                }));
                runner.Succeeded = false;
            }
            finally
            {
                runner.IsRunning = false;
                runner.WorkerThread = null;
            }
            // The refresh is queued only if the main form still holds this item in aqzj, and
            // BeginInvoke returns without waiting.
            if (MainForm.kxb.aqzj == item)
            {
                ControlLayout.UiHelper.MainInvokeControl.BeginInvoke(new MethodInvoker(delegate ()
                {
                    MainForm.kxb.lbg(true);
                }));
                ControlLayout.UiHelper.MainInvokeControl.BeginInvoke(new MethodInvoker(delegate ()
                {
                    MainForm.kxb.lbh();
                }));
            }
        }
    }
}
