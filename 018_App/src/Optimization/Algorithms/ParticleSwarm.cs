/*
 * Runs particle swarm optimization over Particle objects that minimize the problem's fitness. The
 * constructor creates random particles, overwrites the leading ones with the problem's Matrix, and
 * calls Refresh to reset Progress and re-score every particle. Each IsReady call checks the
 * iteration budget and picks the particle with the lowest fitness as the global best. It then
 * moves each particle toward its own best and that global best and re-evaluates it. Settings pass
 * through Values, and some are static on Particle, so every swarm shares them.
 */
using System;
using System.Collections;

using Optimization.Representation;
using Trading.Extras;

namespace Optimization.Algorithms
{
    /// <summary>
    /// Provides swarm optimization process.
    /// </summary>
    internal class ParticleSwarm : OptimizerBase, IDataSeriesSource, IDataBag
    {
        private Particle[] particles;
        private int particleCount;
        /// <summary>
        /// Set at the start of each IsReady step and used as the attraction point for every
        /// particle in that step; GlobalBest and Source rescan instead of reading it.
        /// </summary>
        private Particle globalBest; // global best
        private double inertia;
        private double globalGravity;
        private double localGravity;

        internal static int defaultParticleCount = 50;
        /// <summary>
        /// With zero inertia a particle's previous velocity is dropped at each move.
        /// </summary>
        private static double DefaultInertia = 0;
        private static double DefaultLocalGravity = 1;
        private static double DefaultGlobalGravity = 1;

        internal ParticleSwarm(int particles, OptimizationProblem pTask)
            : base()
        {
            globalGravity = DefaultGlobalGravity;
            localGravity = DefaultLocalGravity;
            particleCount = particles;
            Dimension = pTask.VariableCount;
            this.particles = new Particle[particleCount];
            Task = pTask;
            for (int i = 0; i < particleCount; ++i)
            {
                // Each particle keeps the inertia and gravity factors passed here; later changes
                // through Values do not reach existing particles.
                this.particles[i] = new Particle(Dimension, pTask.LowerBounds, pTask.UpperBounds, pTask.IntegerVariables, inertia, globalGravity, localGravity);
                // Setting Evaluation also records the current position as the particle's personal
                // best whenever the score is lower than the stored one.
                this.particles[i].Evaluation = Task.Evaluate(this.particles[i]);
            }
            // Seeds the leading particles' genes from the problem's matrix, one row per particle.
            // Columns beyond Dimension are ignored by the Chromosome indexer, and more rows than
            // particleCount would throw. Refresh then re-scores the seeded positions.
            double[,] res = pTask.Matrix;
            int rows = res.GetLength(0);
            int cols = res.GetLength(1);
            for (int i = 0; i < rows; ++i)
                for (int j = 0; j < cols; ++j)
                    this.particles[i][j] = res[i, j];

            Refresh();
        }       

        /// <summary>
        /// Make all necessary initiation before optimization process.
        /// </summary>
        public void Refresh()
        {
            // A new run (a walk-forward window's) counts its epochs from the first again.
            Progress = 0;
            // Re-scoring sets each particle's Score, but its personal best changes only when the
            // new score is lower than the stored one.
            for (int i = 0; i < particleCount; i++)
                particles[i].Evaluation = Task.Evaluate(particles[i]);
            // Blocks until the problem reports this batch of evaluations finished.
            Task.WaitForEnditeration();
        }

        /// <summary>
        /// Denotes particle by index.
        /// </summary>
        internal Particle this[int index]
        {
            get
            {
                if ((index >= 0) && (index < particleCount ))
                    return particles[index];
                else throw new IndexOutOfRangeException("Invalid particle's index");
            }
        }

        /// <summary>
        /// Find best particle's position.
        /// </summary>
        internal Particle GlobalBest
        {
            get 
            { 
                // Linear scan for the lowest score; the earliest index wins ties.
                Particle res = particles[0];
                for (int i = 1; i < particleCount; ++i)
                    if (Chromosome.IsBetterThan(particles[i], res))
                        res = particles[i];
                return res;
            }
        }

        /// <summary>
        /// Find best individual.
        /// </summary>
        public Chromosome Source
        {
            get { return GlobalBest; }
        }

        /// <summary>
        /// Count of particles.
        /// </summary>
        internal int ParticleCount
        {
            get
            {
                return particleCount;
            }
        }

        #region Iteration of optimization process
        /// <summary>
        /// ShouldContinue increments Progress and returns false once the budget is used up, in
        /// which case nothing moves. Otherwise one swarm step runs and the method returns true.
        /// </summary>
        public bool IsReady()
        {
            // test time
            if (!ShouldContinue(Source))
                return false;
            
            // set global best position
            globalBest = particles[0];
            for (int i = 1; i < particleCount; i++)
                if (Chromosome.IsBetterThan(particles[i], globalBest))
                    globalBest = particles[i];


            // Particles move in index order toward the globalBest chosen before the loop, even if
            // earlier particles improved during this step. The best particle moves too, but its
            // global term is zero because it is attracted to itself.
            for (int i = 0; i < particleCount; i++)
            {
                particles[i].MoveTowards(globalBest);

                // evaluate
                particles[i].Evaluation = Task.Evaluate(particles[i]);
            }
            // Iteration only counts steps here; the swarm updates one array in place rather than
            // alternating generations.
            Iteration++;
            Task.WaitForEnditeration();
            return true;
        }
        #endregion

        /// <summary>
        /// Denotes particle swarm parameters.
        /// </summary>
        public override Hashtable Values
        {
            get
            {
                Hashtable props =  base.Values;
                props["Particles count"] = particleCount;
                props["Inertia"] = inertia;
                props["Global gravity factor"] = globalGravity;
                props["Local gravity factor"] = localGravity;
                props["Maximal velocity"] = Particle.MaxVelocity;
                props["Part to move"] = Particle.PartToMove;
                return props;
            }

            set
            {
                // particles is never resized, so a requested count above the array length is
                // capped to it, and a smaller count makes later loops use only the first
                // particles. Missing keys fall back to the defaults, except MaxVelocity and
                // PartToMove, which keep their current static values shared by every Particle.
                particleCount = value.ContainsKey("Particles count") ? (int)value["Particles count"] : ParticleSwarm.defaultParticleCount;
                if (particles != null && particleCount > particles.Length)
                    particleCount = particles.Length;
                inertia = value.ContainsKey("Inertia") ? (double)value["Inertia"] : ParticleSwarm.DefaultInertia;
                globalGravity = value.ContainsKey("Global gravity factor") ? (double)value["Global gravity factor"] : ParticleSwarm.DefaultGlobalGravity;
                localGravity = value.ContainsKey("Local gravity factor")  ? (double)value["Local gravity factor"] : ParticleSwarm.DefaultLocalGravity;
                Particle.MaxVelocity = value.ContainsKey("Maximal velocity") ? (double)value["Maximal velocity"] : Particle.MaxVelocity;
                Particle.PartToMove = value.ContainsKey("Part to move")     ? (double)value["Part to move"] : Particle.PartToMove;                
                base.Values = value;
            }
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        public override string ToString()
        {
            Particle besParticle = GlobalBest;
            // Re-evaluates the best particle through the problem instead of reading its stored
            // score. It then flips the sign for odd ObjectiveDirection values.
            string output = string.Format("{0:G}\n\n", Math.Pow(-1, (int)ObjectiveDirection) * Scale.Evaluate(besParticle));
            output += besParticle.ToString() + "\n";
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
                // Copies the positions of the first particleCount particles, one row each.
                double[,] res = new double[particleCount, Dimension];
                for (int i = 0; i < particleCount; i++)
                    for (int j = 0; j < Dimension; j++)
                        res[i, j] = particles[i][j];
                return res;
            }
        }

        #endregion
    }
}
