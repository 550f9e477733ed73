/*
 * Runs a real-valued genetic algorithm that minimizes the problem's fitness: lower Fitness counts
 * as better everywhere here. Two generations live in the rows of population; the row at Iteration
 * % 2 is current and the other is refilled. Each IsReady call checks the iteration budget and,
 * with elitism, carries the best forward, gradient-polished first if enabled. It breeds the rest
 * by two-way tournament selection plus crossover or mutation, evaluates them, then swaps
 * generations by incrementing Iteration and picks the new best. The constructor seeds the first
 * generation from the problem's Matrix and calls Refresh to score it; Values reads and writes the
 * settings as a Hashtable.
 */
using System;
using System.Collections;

using Trading.Extras;
using Optimization.Representation;
using GeneticOperators;

namespace Optimization.Algorithms
{
    /// <summary>
    /// Provides genetic algorithm for optimization task.
    /// </summary>
    internal class GeneticAlgorithm : OptimizerBase, IDataSeriesSource, IDataBag
    {
        /// <summary>
        /// Row Iteration % 2 holds the current generation and the other row the one being built.
        /// The rows swap roles each time Iteration is incremented, so no chromosomes are allocated
        /// per step.
        /// </summary>
        private Chromosome[,] population;
        private int populationSize;
        /// <summary>
        /// Points at the chromosome with the lowest Fitness found by FindBest, or at the improved
        /// copy from ImproveBest. That copy is not a member of population until elitism clones it
        /// into slot 0.
        /// </summary>
        private Chromosome best; //best individ
        /// <summary>
        /// Working copy that ImproveBest moves downhill from best; it replaces best only if its
        /// fitness ends strictly lower.
        /// </summary>
        private Chromosome searchCandidate; // for local search
        private CrossoverOperator crossover; // crossover operator
        private double crossoverProbability;
        private MutationOperator mutation; // mutation operator
        private double mutationProbability;
        private bool useElitism;
        private bool useGradient;
        private bool useSharing;

        internal static int DefaultPopulationSize = 50;
        /// <summary>
        /// Compared with the result of Distance, a root-mean-square of range-normalized gene
        /// differences, so it is a fraction of each gene's range rather than an absolute gap.
        /// </summary>
        private static double SharingThreshold = 0.0001;
        private static double DefaultCrossoverProbability = 0.85;
        private static double DefaultMutationProbability = 0.15;

        /// <summary>
        /// Best individual.
        /// </summary>
        public Chromosome Source
        {
            get { return best; }
        }

        /// <summary>
        /// Denotes crossover probability.
        /// </summary>
        internal double CrossoverProbability
        {
            get { return crossoverProbability; }
            set { crossoverProbability = value; }
        }

        /// <summary>
        /// Denotes mutation probability.
        /// </summary>
        internal double MutationProbability
        {
            get { return mutationProbability; }
            set { mutationProbability = value; }
        }

        /// <summary>
        /// Denotes flag of using elitism.
        /// </summary>
        internal bool UseElitism
        {
            get { return useElitism; }
            set { useElitism = value; }
        }

        /// <summary>
        /// Denotes flag of using local optimization process.
        /// </summary>
        internal bool UseGradient
        {
            get { return useGradient; }
            set { useGradient = value; }
        }

        /// <summary>
        /// Denotes flag of using sharing strategy.
        /// </summary>
        internal bool UseSharing
        {
            get { return useSharing; }
            set { useSharing = value; }
        }

        /// <summary>
        /// Construct instance of genetic algorithm.
        /// </summary>
        /// <param name="chromosomes">count of individuals.</param>
        /// <param name="pTask">the task of optimization process.</param>
        internal GeneticAlgorithm(int chromosomes, OptimizationProblem pTask)
            : base()
        {
            useSharing = true;
            useElitism = true;
            useGradient = true;
            mutationProbability = DefaultMutationProbability;
            mutation = new MutationOperator(MutationOperator.MutationKind.Gaussian, Dimension);
            crossoverProbability = DefaultCrossoverProbability;
            crossover = new CrossoverOperator(CrossoverOperator.CrossoverKind.Uniform);
            populationSize = chromosomes;
            Dimension = pTask.VariableCount;
            // Both generation rows get fully constructed chromosomes, random within the task's
            // bounds, so IsReady can write into the next row without allocating.
            population = new Chromosome[2, populationSize];
            for (int i = 0; i < populationSize; i++)
            {
                population[0, i] = new Chromosome(Dimension, pTask.LowerBounds, pTask.UpperBounds, pTask.IntegerVariables);
                population[1, i] = new Chromosome(Dimension, pTask.LowerBounds, pTask.UpperBounds, pTask.IntegerVariables);
            }
            // Overwrites the leading chromosomes of generation 0 with the task's matrix, one row
            // per chromosome and one column per gene. Values pass through the Chromosome indexer,
            // so they are clamped to bounds and rounded, and columns beyond Dimension are ignored.
            // More rows than populationSize would index past the array and throw.
            double[,] res  = pTask.Matrix;
            int rows = res.GetLength(0);
            int cols = res.GetLength(1);
            for (int i = 0; i < rows; ++i)
                for (int j = 0; j < cols; ++j)
                    population[0, i][j] = res[i, j];
            // Task must be assigned before Refresh, which evaluates every chromosome through it.
            Task = pTask; Refresh();
        }

        /// <summary>
        /// The method makes all required initiations before local optimization process.
        /// </summary>
        public void Refresh()
        {
            // set epoch value to 0
            Progress = 0;
            // evaluate chromosomes
            for (int i = 0; i < populationSize; ++i)
                population[0, i].Fitness = Task.Evaluate(population[0,i]);
            // Called after every chromosome has been submitted for evaluation and before FindBest
            // compares their fitness values.
            Task.WaitForEnditeration();
            // find the best
            FindBest(0);
        }

       

        /// <summary>
        /// Denotes individual with best fitness function value.
        /// </summary>
        internal Chromosome this[int index]
        {
            get
            {
                // Reads from the current generation row, so the same index returns a different
                // chromosome after each IsReady step.
                if ((index >= 0) && (index < populationSize))
                    return population[CurrentIteration % 2, index];
                else throw new IndexOutOfRangeException("Invalid chromosome's number");
            }
        }

        /// <summary>
        /// Denotes count individual.
        /// </summary>
        internal int PopulationSize
        {
            get { return populationSize; }
            set
            {
                // A changed size discards both generations and builds new random chromosomes, each
                // evaluated immediately through Scale, which is the same object as Task. Setting
                // the current size leaves the population untouched.
                if (populationSize != value)
                {
                    populationSize = value;
                    population = new Chromosome[2, populationSize];
                    for (int i = 0; i < populationSize; ++i)
                    {
                        population[0, i] = new Chromosome(Dimension, Scale.LowerBounds, Scale.UpperBounds, Scale.IntegerVariables);
                        population[0, i].Fitness = Scale.Evaluate(population[0, i]);
                        population[1, i] = new Chromosome(Dimension, Scale.LowerBounds, Scale.UpperBounds, Scale.IntegerVariables);
                        population[1, i].Fitness = Scale.Evaluate(population[1, i]);
                    }
                }

            }
        }

        #region IDataSeriesSource members

        /// <summary>
        /// Makes next step of genetic algorithm.
        /// </summary>
        public bool IsReady()
        {
            // test time
            if (!ShouldContinue(Source))
                return false;

            // recalc sigma for mutation
            mutation.MutationGeneCount = Dimension * (1 - Progress / MaxIterations);

              // check the elistism mode and copy the best individual 
            if (UseElitism)
            {
                // local optimization
                if (UseGradient && Task.IsConverged)
                    ImproveBest();
                // Slot 0 of the next generation gets a clone of best, so the next generation's
                // best fitness is at most the current one, and breeding starts at slot 1. Cloning
                // keeps the next row from sharing an object with the current row.
                population[(Iteration+1) % 2, 0] = (Chromosome)(best.Clone());
            }

             //--- copy genes to new chromosomes
            for (int i = (UseElitism) ? 1 : 0; i < populationSize; i++)
            {
                // Reuses the chromosome already in the next-generation slot. Its genes are first
                // overwritten with uniform random values within its bounds, and the crossover or
                // mutation operator then writes into it by reference.
                Chromosome newChromosome = population[(Iteration+1) % 2, i];

                // create random individ
                for (int gene = 0; gene < Dimension; gene++)
                    newChromosome[gene] = newChromosome.MinimumBounds[gene] + Generator.NextDouble() * (newChromosome.MaximumBounds[gene] - newChromosome.MinimumBounds[gene]);

                // get first parent
                Chromosome parent1 = SelectParent();
   
               

                // check whether crossover would happen
                if (Generator.NextDouble() < crossoverProbability && populationSize > 1)
                {
                    // find suitable second parent
                    Chromosome parent2;
                    // With two members SelectParent returns the fitter one whenever their fitness
                    // differs, so redrawing until a different parent came up would not end. The
                    // other member is taken directly; IsSameAs compares gene arrays by reference,
                    // so this picks the other object.
                    if (populationSize == 2)
                    {
                        // hack for two chromosomes population
                        parent2 = Chromosome.IsSameAs(parent1, this[0]) ? this[1] : this[0];
                    }
                    else
                    {
                        //--- second parent is also get with the help of tournament selection
                        do
                        {
                            // Redraws until a different object comes back. With three or more
                            // members some pairs exclude parent1, so the loop ends with
                            // probability one.
                            parent2 = SelectParent();
                        }
                        while (Chromosome.IsSameAs(parent1, parent2));
                    }

                    // Runs with probability crossoverProbability; otherwise the child is a mutant
                    // of parent1 alone.
                    crossover.Handler(parent1, parent2, ref newChromosome);
                }
                else
                {
                    // get mutant
                    mutation.Mutator(parent1, ref newChromosome);
                }

                // evaluate
                newChromosome.Fitness = Task.Evaluate(newChromosome);


                // Applies only when sharing is on, and only on iterations that are multiples of
                // 100, including 0. The child is then tested against parent1 i - 1 times, none for
                // slots 0 and 1. Each time it lies within SharingThreshold of that parent, it is
                // mutated in place and re-evaluated, pushing near-copies apart.
                if (UseSharing )
                {
                    if (Iteration % 100 == 0)
                    {
                        for (int gene = 1; gene < i; ++gene) 
                        {
                            if (Distance(newChromosome, parent1)	< SharingThreshold)
                            {
                                mutation.Mutator(newChromosome, ref newChromosome);
                                newChromosome.Fitness = Task.Evaluate(newChromosome);
                            }
                        }
                    }
                }
            }


            // Incrementing Iteration makes the freshly filled row current for the indexer,
            // SelectParent, Matrix and FindBest.
            Iteration++;
            // Waits for the problem to finish this generation's evaluations before FindBest
            // compares fitness values.
            Task.WaitForEnditeration();
            // find the best chromosome
            FindBest(Iteration%2);
            return true;
        }

        #endregion
    

        /// <summary>
        /// Find the best individ.
        /// </summary>
        private void FindBest(int currEpoch)
        {
            // Linear scan for the lowest Fitness; on ties the earliest index wins because
            // IsBetterThan is strict.
            best = population[currEpoch, 0];
            for (int i = 1; i < populationSize; i++)
                if (Chromosome.IsBetterThan(population[currEpoch, i], best))
                    best = population[currEpoch, i];
        }
                
        /// <summary>
        /// Calculate distance between individuals.
        /// </summary>
        /// <param name="Src1"> the first individual.</param>
        /// <param name="Src2"> the second individual.</param>
        private static double Distance(Chromosome Src1, Chromosome Src2)
        {
            // Computes the root-mean-square of per-gene differences, each divided by that gene's
            // range. lBound holds MaximumBounds and hBound holds MinimumBounds, so the divisor is
            // max minus min. Example: ranges 10 and 2 with differences 1 and 0.2 give 0.1 and 0.1,
            // so the result is sqrt((0.01 + 0.01) / 2) = 0.1.
            double summ = 0;
            double temp;
            double[] lBound = Src1.MaximumBounds;
            double[] hBound = Src1.MinimumBounds;
            for (int i = 0; i < Src1.Length; i++)
            {
                temp = (Src1[i] - Src2[i]) / (lBound[i] - hBound[i]);
                summ += temp*temp;
            }
            summ = Math.Sqrt(summ/Src1.Length);
            return summ;
        }

        /// <summary>
        /// Improves best individual by gradient descent.
        /// </summary>
        private void ImproveBest()
        {
            // Starting at rate 1.0, each pass steps every gene against the problem's first
            // derivative. The rate is then multiplied by a random factor in [0, 1), so steps
            // shrink quickly.
            double learningRate = 1.0;
            double currfVal = best.Fitness;
            searchCandidate = (Chromosome)best.Clone();
            int iterate = 0;
            // Integer arithmetic: with Progress 3 and MaxIterations 10 the budget is max(5, 300 /
            // 10) = 30 passes, and it is never below 5.
            int maxIterate = Math.Max(5, 100 * Progress / MaxIterations);
            do
            {
                for (int i = 0; i < Dimension; i++)
                {
                    // FirstDerivate is called again for each gene, so later genes see the gradient
                    // at a point whose earlier genes have already moved. The indexer clamps each
                    // new value to the gene's bounds.
                    searchCandidate[i] = searchCandidate[i] - learningRate * Task.FirstDerivate(searchCandidate)[i];
                }
                learningRate *= OptimizerBase.Generator.NextDouble();
                searchCandidate.Fitness = Task.Evaluate(searchCandidate);
                iterate++;
            }
            while (searchCandidate.Fitness >= currfVal && iterate < maxIterate);
            // best is replaced only on strict improvement, and the replacement is the working
            // copy, not a member of population.
            if (searchCandidate.Fitness < currfVal)
                best  = searchCandidate;
        }

        /// <summary>
        /// Select the the better between two random individuals.
        /// </summary>
        private Chromosome SelectParent()
        {
            // Two-way tournament on the current generation. It redraws the second member until it
            // is a different object, which is skipped with a single member. It returns the one
            // with lower fitness, or the second on ties.
            Chromosome parent1 = population[CurrentIteration % 2, Generator.Next(populationSize)], parent2;
            do
            {
                parent2 = population[CurrentIteration % 2, Generator.Next(populationSize)];
            }
            while (Chromosome.IsSameAs(parent1, parent2) && populationSize > 1);

            return (parent1.Fitness < parent2.Fitness) ? parent1 : parent2;
        }

        /// <summary>
        /// Denotes genetic algorithm parameters.
        /// </summary>
        public override Hashtable Values
        {
            get
            {
                // Starts from the base table, which holds the problem's properties and the
                // iteration limit. It adds this algorithm's settings under the same keys the
                // setter reads back.
                Hashtable props = base.Values;
                props["Use elitism"] = UseElitism;
                props["Use gradient"] = UseGradient;
                props["Use sharing"] = UseSharing;
                props["Mutation probability"] = mutationProbability;
                props["Crossover probability"] = crossoverProbability;
                props["Chromosomes count"] = PopulationSize;
                return props;
            }

            set
            {
                // Missing keys fall back to defaults: all three flags true, plus the default
                // probabilities and population size. Present values must be boxed as exactly bool,
                // double or int as cast here, or unboxing throws.
                UseElitism = value.ContainsKey("Use elitism") ? (bool)value["Use elitism"] : true;
                UseGradient = value.ContainsKey("Use gradient") ? (bool)value["Use gradient"] : true;
                UseSharing = value.ContainsKey("Use sharing")  ? (bool)value["Use sharing"] : true;
                mutationProbability = value.ContainsKey("Mutation probability") ? (double)value["Mutation probability"] : DefaultMutationProbability;
                crossoverProbability = value.ContainsKey("Crossover probability")  ? (double)value["Crossover probability"] : DefaultCrossoverProbability;
                // Goes through the PopulationSize property, so a different count rebuilds and
                // re-evaluates both generations. base.Values is applied afterwards.
                PopulationSize = value.ContainsKey("Chromosomes count")  ? (int)value["Chromosomes count"] :DefaultPopulationSize;   
                base.Values = value;
            }
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        public override string ToString()
        {
            // Fitness is kept for minimization, so Math.Pow(-1, mode) flips its sign for odd
            // ObjectiveDirection values before printing. The output then lists best's genes and
            // the problem's Solution values when present.
            string output = string.Format("{0:G}\n\n", Math.Pow(-1, (int)(ObjectiveDirection)) * best.Fitness);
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
            get
            {
                // Copies the current generation, row Iteration % 2, into a populationSize ×
                // Dimension array, the same layout the constructor reads from the problem's
                // Matrix.
                byte k = (byte)(Iteration % 2);
                double[,] res = new double[populationSize, Dimension];
                for (int i = 0; i < populationSize; i++)
                    for (int j = 0; j < Dimension; j++)
                        res[i, j] = population[k, i][j];
                return res;
            }
        }
  
        #endregion
    }
}
