using Optimization.Representation;
using Trading.Extras;

using System;

namespace Optimization.Algorithms
{
    /// <summary>
    /// Provides an exhaustive search.
    /// </summary>
    internal class SequentialOptimizer : OptimizerBase, IDataSeriesSource, IDataBag
    {
        private Chromosome best; // current best chromosome
        private Chromosome current;
        private int step;
        private int combinationCount;
        /// <summary>
        /// Number of grid points evaluated on each call to IsReady.
        /// </summary>
        private int batchSize = 20;

        /// <summary>
        /// Create instance of object.
        /// </summary>
        /// <param name="pTask">the task of optimization process.</param>
        internal SequentialOptimizer(OptimizationProblem pTask)
            :base()
        {
            double[] lbound = pTask.LowerBounds;
            double[] hbound = pTask.UpperBounds;
            int[] precision = pTask.IntegerVariables;
            current = new Chromosome(pTask.VariableCount, lbound, hbound, precision);
            // Best and current start as the same object until a better point replaces best.
            best = current; 
            Task = pTask; 

            Refresh();
            // Total grid points across all genes; the last batch is cut to this count.
            combinationCount =  CountGridPoints(Task.VariableCount,Task.LowerBounds,Task.UpperBounds,Task.IntegerVariables);
        }

        /// <summary>
        /// Initializes the search process.
        /// </summary>
        public void Refresh()
        {
            // A new run (a walk-forward window's) searches the grid from its first point again.
            step = 0;
            best.Fitness = Task.Evaluate(best); 
        }

        /// <summary>
        /// Denotes individual with best fitness function value.
        /// </summary>
        internal Chromosome this[int index]
        {
            get
            {
                // A null argument makes the check return true, so this always returns current and
                // never throws.
                if (Chromosome.IsNotSameAs(current, null))
                    return current;
                else throw new IndexOutOfRangeException("Invalid chromosome's number");
            }
        }
        
        #region IDataSeriesSource Members

        /// <summary>
        /// Makes next step of exhaustive search optimizer.
        /// </summary>
        /// <returns>True if step is success; false if optimization process is complete.</returns>
        public bool IsReady()
        {
            double[] startValue = new double[Task.VariableCount];
            double[] lowBound = Task.LowerBounds;
            int[] values = new int[Task.VariableCount];
            for (int i = 0; i < Task.VariableCount; i++)
                values[i] = (int)((Task.UpperBounds[i] - Task.LowerBounds[i]) * (int)Math.Pow(10, Task.IntegerVariables[i]) + 1);

            int[] resIndex = new int[startValue.Length];
            int start = batchSize*step;
            int iterateValue = 0;
            bool rv = true;
            var batch = new System.Collections.Generic.List<Chromosome>();
            // Returns false on the batch that reaches the end, e.g. 45 points with batch 20 give
            // batches of 20, 20 and 5.
            if (batchSize* (step + 1) < combinationCount)
            {
                iterateValue = batchSize;
                rv = true;
            }
            else
            {
               iterateValue = combinationCount - batchSize * step;        
               rv = false; 
            }
            for (int i = 0; i < iterateValue; i++)
            {
                resIndex = Bytecode.ScriptUtilities.ComputeIndices(start+i,values);
                for (int j = 0; j < resIndex.Length; j++)
                    startValue[j] = (resIndex[j]) / (Math.Pow(10, Task.IntegerVariables[j]));

                for (int j = 0; j < startValue.Length;j++ )
                    startValue[j] += lowBound[j];
                current = new Chromosome(Task.VariableCount, startValue, Task.UpperBounds, Task.IntegerVariables);
                for (int j = 0; j < startValue.Length; j++)
                {
                    // Pins both bounds to the point so the indexer cannot clamp it elsewhere.
                    current.MinimumBounds[j] = startValue[j];
                    current.MaximumBounds[j] = startValue[j];
                    current[j] = startValue[j];
                }
                current.Fitness = Task.Evaluate(current);
                batch.Add(current);
            }
            step++;
            // Blocks until the problem reports the batch of evaluations finished; a problem that scores its points
            // later (the strategy optimizer's back tests) has given each its fitness by then.
            Task.WaitForEnditeration();
            foreach (Chromosome evaluated in batch)
            {
                current = evaluated;
                UpdateBest();
            }
            return rv;
        }

        /// <summary>
        /// Updates the information about best individ if individ with better fitness 
        /// function value is found.
        /// </summary>
        private void UpdateBest()
        {
            if (Chromosome.IsBetterThan(current, best))
                best = current;                       
        }
        #endregion

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        public override string ToString()
        {
            // With the direction as 1 the score sign flips back, since fitness is stored for
            // minimisation.
            string output = string.Format("{0:G}\n\n", Math.Pow(-1, (int)ObjectiveDirection) * best.Fitness);
            output += best.ToString() + "\n";
            if (Scale.Solution != null)
            {
                for (int i = 0; i < Scale.Solution.Length; ++i)
                    output += string.Format("{0:G}\n", Scale.Solution[i]);
            }
            else
                output += " \n\n";
            return output;
        }

        #region IDataSeriesSource Members

        public double[,] Matrix
        {
            // The grid search keeps no population, so this is always an empty matrix.
            get { return new double[0,0];}
        }

        public Chromosome Source
        {
            get { return best; }
        }

        #endregion
    }
}
