using System.Collections.Generic;
using Builder;
using com.TalnoNor.Trading.controls.builder.cache;

namespace Optimization
{
    internal partial class FinanceOptimizer
    {
        /// <summary>The strategy whose inputs are optimized (Strategy).</summary>
        private Indicators.IScriptRuntime strategy;

        /// <summary>The builder's runner the tests run on (OptimizationSettings).</summary>
        private ScriptRunner runner;

        /// <summary>The back-test settings of the runner, taken on the first test when not known at construction.</summary>
        private BackTestSettings backTestSettings;

        /// <summary>The optimized inputs and their search ranges (Parameters).</summary>
        private List<OptimizationParameter2> parameters;

        /// <summary>The optimization's targets (Targets) and limits.</summary>
        private List<OptTarget> targets;

        private List<ValueConstration> constraints;

        /// <summary>The tests started and not yet finished (locked while tests are added or taken).</summary>
        private List<TestThread> pendingTests;

        /// <summary>The result of each parameter set already tested, by the chromosome's text.</summary>
        private Dictionary<string, PendingResult> resultCache;

        /// <summary>How many tests run at once (Utils.GetThreadCount at construction).</summary>
        private int threadCount;

        /// <summary>Each limit's value for the result being scored (negative: the limit is broken), and the limits'
        /// weights (null: unweighted, the squares of the breaks are summed).</summary>
        private double[] constraintValues;

        private double[] constraintWeights;

        /// <summary>The score given to a result that breaks a limit (its negative replaces the target score).</summary>
        private double penalty;

        /// <summary>Set when the optimization is cancelled (Cancelled): no more tests are started.</summary>
        private bool cancelled;

        /// <summary>How many results have been scored (the result index; the progress counts it).</summary>
        private int evaluationCount;

        /// <summary>The search problem's own state under the names this optimizer sets (OptimizationProblem): its name,
        /// the count of optimized inputs (the chromosomes' genes), each input's lower and upper bound and its precision
        /// (the decimals a gene is rounded to: the input's Precision), and the best values found.</summary>
        private string algorithmName { get { return fileName; } set { fileName = value; } }

        private int parameterCount { get { return variableCount; } set { variableCount = value; } }

        private double[] minValues { get { return lowerBounds; } set { lowerBounds = value; } }

        private double[] maxValues { get { return upperBounds; } set { upperBounds = value; } }

        private int[] steps { get { return integerVariables; } set { integerVariables = value; } }

        private double[] bestValues { get { return solution; } set { solution = value; } }

        /// <summary>How many limits the results are checked against (SetConstraints), and whether there are any.</summary>
        private int constraintCount;

        private bool hasConstraints;

        /// <summary>The back tester whose optimization the optimizer scores (set when the tester builds it).</summary>
        internal BackTester Tester { get; set; }

        /// <summary>The optimizer scores back tests (set by the back tester).</summary>
        internal bool IsBacktest { get; set; }

        /// <summary>The ids of the test's instruments (SetInstrumentIds).</summary>
        private string[] instrumentIds;

        internal void SetInstrumentIds(string[] ids)
        {
            instrumentIds = ids;
        }

        /// <summary>How many results have been scored so far (the number of the last result).</summary>
        internal int GetNumber()
        {
            return evaluationCount;
        }

        /// <summary>Set false at construction; nothing of this optimizer switches it on.</summary>
        private bool optionEnabled;
    }
}
