/*
 * Drives one optimization run for a backtester. The start method seeds the strategy's inputs from
 * the first row of the task matrix and asks the tester to prepare a working copy. It writes that
 * copy's actual input values back into the matrix, then loops the algorithm until it is no longer
 * ready, raising the epoch event on each pass. The constructor subscribes to the tester's stopping
 * event and Dispose unsubscribes; the handler marks the task cancelled, which ends the loop at its
 * next check. The matrix can also be written to and read back from a small XML document of vector
 * and value elements.
 */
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
    /// <summary>Optimization manager adds and removes event handlers</summary>
    internal partial class OptimizationRunner : IDisposable
    {
        /// <summary>Leading constructor</summary>
        /// <remarks>Parameter is required because the Backtester's fields and methods aren't static</remarks>
        internal OptimizationRunner(Backtester tester)
        {
            this.tester = tester;
            // Subscribing here ties the runner to the tester until Dispose removes the handler, so
            // every runner must be disposed to detach.
            this.tester.OptimizationStopping += OnOptimizationStopped;
        }//OptimizationRunner(..)
        /// <summary>Callback of event <see cref="Backtester.OptimizationStopped"/></summary>
        /// <remarks>Resets member fields when optimization was ended</remarks>
        private void OnOptimizationStopped()
        {
            // Setting the task's cancel flag ends the loop in RunOptimization, which checks it
            // after each epoch. The null checks cover a stop that arrives before any start or
            // after Dispose.
            if (this.algorithm != null && this.algorithm.Scale != null)
                ((OptimizationTask)this.algorithm.Scale).IsCancelled = true;
            this.isRunning = false;
        }//OnOptimizationStopped()
        /// <summary>Backtester to which it is related</summary>
        internal Backtester Tester
        {
            get { return this.tester; }
        }
        private Backtester tester;
        /// <summary>Releases resources</summary>
        public void Dispose()
        {
            // Guarded so a second Dispose call does not touch the tester again.
            if (this.tester != null)
            {
                this.tester.OptimizationStopping -= OnOptimizationStopped;
                this.tester = null;
            }
            this.algorithm = null;
        }//Dispose()
        private bool isRunning;
        /// <summary>True if optimization is running</summary>
        internal bool IsRunning
        {
            get { return this.isRunning; }
        }
        internal Algorithm Algorithm
        {
            get { return this.algorithm; }
        }
        /// <summary>Sends a parameters set/job of an algorithm and data to optimization</summary>
        internal bool TryStartOptimization(Algorithm algo, CashItemWindow data)
        {
            // The algorithm is stored before the data check, so a call that returns false for null
            // data still leaves Algorithm pointing at algo.
            algorithm = algo;
            OptimizationTask parameters = (OptimizationTask)algo.Scale;
            Strategy sgy = parameters.Strategy;
            if (data == null)
                return false;
            System.Collections.Generic.List<OptimizationParameter2> inputsInfo = parameters.Parameters;
            // When the matrix already has rows, row 0 supplies each optimized input's starting
            // value. Column i belongs to parameter i, whose Index locates the script input and
            // whose ValueAt converts the matrix cell into an input value.
            if (parameters.Matrix.Length > 0)
                for (int i = 0; i < inputsInfo.Count; i++)
                {
                    OptimizationParameter2 info = inputsInfo[i];
                    InputParameter fInfo = ((ScriptProcess)sgy).GetInputParameter(info.Index);
                    object value = info.ValueAt(parameters.Matrix[0, i]);
                    ((ScriptProcess)sgy).SetInputValue(fInfo.Address, value);
                }
            // TryPrepare receives the strategy after its inputs were set. On success, the tester's
            // AlgorithmCopy replaces the task's strategy, so all later reads use the prepared
            // copy.
            if (tester.TryPrepare(sgy, data, true))
            {
                sgy = parameters.Strategy = tester.AlgorithmCopy;
                // bounds is a single row of the copy's current input values converted to double.
                // For example, two inputs with values 10 and 0.5 give {{10, 0.5}}.
                double[,] bounds = new double[1, inputsInfo.Count];
                for (int i = 0; i < inputsInfo.Count; i++)
                    bounds[0, i] = Convert.ToDouble(((ScriptProcess)sgy).GetInputParameter(inputsInfo[i].Index).Value);
                // An empty matrix is replaced by that row and a one-row matrix is overwritten in
                // place. A matrix with two or more rows is left unchanged.
                if (parameters.Matrix == null || parameters.Matrix.GetLength(0) == 0)
                    parameters.Matrix = bounds;
                else if (parameters.Matrix.GetLength(0) == 1)
                    for (int i = 0; i < inputsInfo.Count; i++)
                        parameters.Matrix[0, i] = bounds[0, i];
                // The progress log line is written only for a plain optimization, not during
                // walk-forward.
                if (!tester.IsWalkForward)
                    HistoryManager.Instance.BuilderSettings.Log(string.Format("Optimizing '{0}' strategy...", ((ScriptProcess)sgy).Title));
                // RunOptimization is called directly on this thread, so this method returns true
                // only after the whole loop has finished.
                RunOptimization(algo);
                return true;
            }
            else
            {
                // A failed prepare asks the tester to abort the optimization before reporting
                // false.
                if (tester != null)
                    tester.AbortOptimization();
                return false;
            }
        }//TryStartOptimization(..)
        /// <summary>
        /// Both accessors use a compare-and-swap loop. They build the new delegate from a snapshot
        /// of the field and retry if another thread changed the field in the meantime, so
        /// concurrent subscriptions are not lost.
        /// </summary>
        internal event OptimizationEventHandler2 EpochCompleted
        {
            add
            {
                OptimizationEventHandler2 evol = this.OneEpoch;
                OptimizationEventHandler2 evol2;
                do
                {
                    evol2 = evol;
                    OptimizationEventHandler2 evol3 = (OptimizationEventHandler2)Delegate.Combine(evol2, value);
                    evol = System.Threading.Interlocked.CompareExchange(ref this.OneEpoch, evol3, evol2);
                } while (evol != evol2);
            }
            remove
            {
                OptimizationEventHandler2 evol = this.OneEpoch;
                OptimizationEventHandler2 evol2;
                do
                {
                    evol2 = evol;
                    OptimizationEventHandler2 evol3 = (OptimizationEventHandler2)Delegate.Remove(evol2, value);
                    evol = System.Threading.Interlocked.CompareExchange(ref this.OneEpoch, evol3, evol2);
                } while (evol != evol2);
            }
        }//EpochCompleted(..)
        /// <summary>Fires event <see cref="EpochCompleted"/></summary>
        protected void RaiseEpochCompleted(Algorithm algo)
        {
            // Handlers receive the algorithm source's Tag cast with as, so a Tag of any other type
            // arrives as null.
            if (this.OneEpoch != null)
                this.OneEpoch((algo.Source.Tag) as StrategyResult);
        }//RaiseEpochCompleted(..)
        private void RunOptimization(object state)
        {
            // isRunning is set here and cleared only by the stopping handler, not when the loop
            // ends.
            isRunning = true;
            Algorithm algo = (Algorithm)state;
            OptimizationTask parameters = (OptimizationTask)algo.Scale;
            // Iteration is reset and the strategy switched to optimization mode before Refresh.
            // The cancel flag is cleared so that a flag left by an earlier stop does not end this
            // run at once.
            parameters.Iteration = 0;
            ((ScriptProcess)parameters.Strategy).RuntimeMode = ScriptRuntimeMode.Optimization;
            parameters.IsCancelled = false;
            algo.Refresh();
            // One epoch is raised after Refresh and before the first IsReady call, so subscribers
            // see the starting state; then one more is raised for each ready pass.
            RaiseEpochCompleted(algo);
            while (algo.IsReady())
            {
                RaiseEpochCompleted(algo);
                // The loop stops when the tester is gone or has no working copy, when the global
                // optimizing flag is off, or when the task was cancelled.
                if (tester == null || tester.AlgorithmCopy == null || !com.TalnoNor.Trading.util.Utils.IsOptimizing || parameters.IsCancelled)
                    break;
            }
            // Only a run that ended without cancellation, outside walk-forward, asks the tester to
            // abort. A cancelled run skips this call.
            if (tester != null && !parameters.IsCancelled && !tester.IsWalkForward)
                tester.AbortOptimization();
        }//RunOptimization(..)
        /// <summary>Represents a matrix as a view</summary>
        /// <remarks>Counterpart of <see cref="ApplyMatrixXml"/></remarks>
        /// <param name="algo">Optimized algorithm to which the matrix/input bounds information is related</param>
        internal System.Xml.XmlDocument BuildMatrixXml(Algorithm algo)
        {
            // Each matrix row becomes a vector element and each cell a value element, in row then
            // column order. A 2x3 matrix gives two vector elements with three values each.
            double[,] matrix = algo.Matrix;
            int rows = matrix.GetLength(0);
            int cols = matrix.GetLength(1);
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            xmlDoc.LoadXml(@"<?xml version=""1.0"" encoding=""utf-8"" ?><matrix/>");
            System.Xml.XmlNode nodeMatrix = xmlDoc.GetElementsByTagName("matrix")[0];
            for (int iRow = 0; iRow < rows; iRow++)
            {
                // Elements from the utility are imported into this document before appending,
                // because a node can only be appended to the document that owns it.
                System.Xml.XmlNode nodeRow = xmlDoc.ImportNode(ValueUtils.CreateElement("vector", ""), true);
                for (int iCol = 0; iCol < cols; iCol++)
                    nodeRow.AppendChild(xmlDoc.ImportNode(ValueUtils.CreateElement("value", matrix[iRow, iCol]), true));
                nodeMatrix.AppendChild(nodeRow);
            }
            return xmlDoc;
        }//BuildMatrixXml(..)
        /// <summary>Represents a view as a matrix</summary>
        /// <remarks>Counterpart of <see cref="BuildMatrixXml"/></remarks>
        /// <param name="algo">Optimized algorithm to which the matrix/input bounds information is related</param>
        /// <param name="xmlDoc">view data</param>
        internal void ApplyMatrixXml(Algorithm algo, System.Xml.XmlDocument xmlDoc)
        {
            // The column count is taken from the first vector element and then used for every row,
            // so each vector is read with that many value elements.
            System.Xml.XmlNode nodeMatrix = xmlDoc.GetElementsByTagName("matrix")[0];
            int rows = nodeMatrix.ChildNodes.Count;
            int cols = nodeMatrix.ChildNodes[0].ChildNodes.Count;
            double[,] matrix = new double[rows, cols];
            for (int iRow = 0; iRow < rows; iRow++)
            {
                System.Xml.XmlNode nodeRow = nodeMatrix.ChildNodes[iRow];
                for (int iCol = 0; iCol < cols; iCol++)
                    matrix[iRow, iCol] = com.TalnoNor.Trading.util.Utils.ParseNumber(nodeRow.ChildNodes[iCol].InnerText);
            }
            ((OptimizationTask)algo.Scale).Matrix = matrix;
        }//ApplyMatrixXml(..)
    }//OptimizationRunner
    /// <summary>Arguments of optimization progress</summary>
    internal class OptimizationProgressEventArgs : EventArgs
    {
        /// <summary>Leading constructor</summary>
        /// <param name="curIteration"><see cref="Iteration"/></param>
        /// <param name="processed"><see cref="Processed"/></param>
        /// <param name="total"><see cref="Total"/></param>
        internal OptimizationProgressEventArgs(int curIteration, int processed, int total)
        {
            this.Iteration = curIteration;
            this.Processed = processed;
            this.Total = total;
        }//OptimizationProgressEventArgs(,,)
        ///<summary>Number of current progress iteration</summary>
        internal readonly int Iteration;
        ///<summary>Number of calculations that has been processed</summary>
        internal readonly int Processed;
        /// <summary>Number steps in optimization process</summary>
        internal readonly int Total;
        /// <summary>String view of current step in form "Step #1 (50%)"</summary>
        /// <returns>formatted string</returns>
        public override string ToString()
        {
            // The percentage is Processed / Total * 100 formatted with no decimals and joined into
            // the format string; only Iteration fills a placeholder. For example, iteration 2 with
            // 3 of 8 processed gives "Step #2 (38%)". Because the division is in double, a Total
            // of zero gives a non-finite value rather than an exception.
            return string.Format("Step #{0} (" + ((double)Processed / (double)Total * 100).ToString("N0") + "%)", Iteration, Processed, Total);
        }//ToString()
    }//OptimizationProgressEventArgs
}//namespace
