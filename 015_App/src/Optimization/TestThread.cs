using System;
using System.Collections;
using System.IO;
using Builder;
using BuilderPanels;
using com.TalnoNor.Trading;
using Optimization.Representation;

namespace Optimization
{
    /// <summary>
    /// One back-test of the strategy optimizer (FinanceOptimizer): the strategy run with the inputs of one chromosome
    /// (Properties) on a script agent, through the agent client the builder's back-tests use (ControlLayout.AgentClient).
    /// TaskId and SessionId are the agent's task id and window handle, which the optimizer asks the result with and stops
    /// the test by. Once the agent reports the run finished, Complete reads the result file the agent wrote and hands it
    /// to the optimizer, which scores the chromosome.
    /// </summary>
    internal class TestThread : IDisposable
    {
        private string resultFileName;

        internal Chromosome Chromosome { get; set; }

        internal ArrayList Properties { get; set; }

        internal BackTestSettings Settings { get; set; }

        internal FinanceOptimizer Optimizer { get; set; }

        internal string TaskId { get; private set; }

        internal int SessionId { get; private set; } = -1;

        /// <summary>
        /// Hands the test to a free agent (or one it starts): the strategy's compiled script with these inputs, the
        /// result written to a new file of the optimizer's result folder. False when no agent takes it.
        /// </summary>
        internal bool Start(Indicators.IScriptRuntime strategy)
        {
            string scriptPath = ((ProjectModel.ErrorReporter)strategy).FilePath;
            resultFileName = BacktestResult.BuildFilePath(scriptPath, BacktestResult.StorageLocation.GridSearch);
            // The process runs one class of the compiled library (its file name is the class's, "Name.class" beside the
            // library, as the module store lists it); the agent loads the library.
            ProjectModel.ProjectEntry entry = TradeHistory.TradeApplication.Instance.TradeManager.ModuleStore.FindByFileName(Path.GetFileNameWithoutExtension(scriptPath), Runtime.Shared.ProjectType.Strategy);
            string library = entry != null && !string.IsNullOrEmpty(entry.OriginalFileName) ? entry.OriginalFileName : scriptPath;
            string taskId;
            int sessionId;
            bool started = ControlLayout.AgentClient.Instance.fwf(library, null, Properties, resultFileName, out taskId, out sessionId, scriptPath);
            TaskId = taskId;
            SessionId = sessionId;
            return started;
        }

        /// <summary>
        /// The agent has finished the test: the result file it wrote is read and scored. A test that left no file
        /// (it failed on the agent) gives no result; its chromosome keeps the score it was given meanwhile.
        /// </summary>
        internal void Complete(BackTestingResultInfo info)
        {
            if (Optimizer == null || resultFileName == null || !File.Exists(resultFileName))
                return;
            Optimizer.ProcessResult(new BacktestResult(resultFileName, false, 0), Chromosome);
        }

        public void Dispose()
        {
            Chromosome = null;
            Optimizer = null;
            Properties = null;
        }
    }
}
