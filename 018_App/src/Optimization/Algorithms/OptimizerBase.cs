using Optimization.Representation;
using System;
using System.Collections;
using Trading.Extras;

namespace Optimization.Algorithms
{
    /// <summary>
    /// Provides base class for derivative classes-optimization procedures.
    /// </summary>
    public class OptimizerBase:IDataBag
    {
        protected static System.Random Generator;
        /// <summary>
        /// Denotes minimal changing of argumenting for numerical algorithms.
        /// </summary>
        public static double Tolerance = 1e-16;

        protected OptimizationProblem Task; // the task of optimization 
        protected int Dimension; // count variables   
        protected int Iteration; // current generation
        protected int Progress; // current time  
        protected int MaxIterations; // time to the end of operation generation

        static OptimizerBase()
        {
            // Seeded from server time seconds times minutes, so any time with a zero minute or
            // second gives seed zero.
            Generator = new Random(com.TalnoNor.Trading.util.Utils.ServerTime.Second * com.TalnoNor.Trading.util.Utils.ServerTime.Minute);
        }

        /// <summary>
        /// Construct instance for optimization procedure.
        /// </summary>
        internal OptimizerBase()
        {
            Progress = 0; 
            // Default stop after ten steps unless the parameter table sets another limit.
            MaxIterations = 10;
        }

        /// <summary>
        /// Denotes the task of optimization procedure.
        /// </summary>
        public OptimizationProblem Scale
        {
            get { return Task; }
            set { Task = value; }
        }

        /// <summary>
        /// Denotes the count variables.
        /// </summary>
        protected int DimensionCount
        {
            get { return Dimension; }
        }
       
        /// <summary>
        /// Denotes the current generation.
        /// </summary>
        protected int CurrentIteration
        {
            get { return Iteration; }
        }

        /// <summary>
        /// Denote the current time.
        /// </summary>
        protected int CurrentProgress
        {
            get { return Progress; }
            set { Progress = value; }
        }

        /// <summary>
        /// Denotes the max generation.
        /// </summary>
        public int IterationLimit
        {
            get { return MaxIterations; }
            set { MaxIterations = value; }
        }

        /// <summary>
        /// Denotes extremum type (Min/Max) of solving of optimization task.
        /// </summary>
        protected ServiceMode ObjectiveDirection
        {
            get { return Task.Mode; }
        }

        #region Data input
        /// <summary>
        /// Считывание из файла параметров.
        /// </summary>
        /// <param name="path">путь к файлу</param>
        /// <param name="offset">номер строки, считывание с которой начинается</param>
        internal static double[] ReadValuesFromFile(string path, byte offset)
        {
            System.IO.StreamReader instr = new System.IO.StreamReader(new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read));
            string all = instr.ReadToEnd();
            instr.Close();
            string[] lines = all.Split('\n');
            // Returns null when the offset points to the last line or beyond it.
            if (offset >= lines.Length - 1)
                return null;
            string[] tokens = lines[offset].Split('\x9');
            // Takes the fifth tab field and splits it on double spaces; the last token is dropped.
            tokens = tokens[4].Split(new string[] { "  " }, StringSplitOptions.RemoveEmptyEntries);
            double[] res = new double[tokens.Length - 1];
            for (int i = 0; i < tokens.Length - 1; i++)
                res[i] = double.Parse(tokens[i]);
            return res;
        }
        #endregion

        #region Test functions
        /// <summary>
        /// Check the time.
        /// </summary>
        /// <param name="bestChromosome">best individual.</param>
        /// <returns>True if time is not exeeded.</returns>
        protected bool ShouldContinue(Chromosome bestChromosome)
        {
            // Counts this call as a step, so with a limit of ten only nine steps run.
            Progress++;
            return Progress < MaxIterations;
        }
        #endregion
        #region Filed access
        /// <summary>
        /// Denotes parameters for optimization algorithms.
        /// </summary>
        public virtual Hashtable Values
        {
            get { Hashtable prop = Task.Properties;
                  prop["Maximum of iterations"] = MaxIterations; 
                  return prop;
                }
            // The table must contain the iteration limit key, or the cast throws.
            set { MaxIterations = (int)value["Maximum of iterations"]; Task.Properties = value; }
        }
        #endregion
        
        /// <summary>
        /// Creates the optimization algorithm denoted by its code.
        /// </summary>
        public static IDataSeriesSource CreateAlgorithm(int code, int chrCount, OptimizationProblem task)
        {
            // Codes 0, 1 and 2 pick the algorithm; any other code returns null.
            if (code == 0)
                return new GeneticAlgorithm(chrCount, task);
            if (code == 1)
                return new ParticleSwarm(chrCount, task);
            if (code == 2)
                return new SequentialOptimizer(task);
            return null;
        }

        /// <summary>
        /// Find out count solution with assign accuracy.
        /// </summary>
        public static int CountGridPoints(int countBounds, double[] LowBounds, double[] HighBounds, int[] Precision)
        {             
            int cCombination = 1;
            for (int i = 0; i < countBounds; ++i)
                if ((HighBounds[i] - LowBounds[i]) != 0)
                    cCombination *= (int)((HighBounds[i] - LowBounds[i]) * (int)Math.Pow(10, Precision[i])) + 1;
            return cCombination;
        }
    }
}
