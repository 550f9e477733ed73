/*
 * Extends Chromosome with a velocity and a personal-best memory for particle swarm optimization.
 * Setting Evaluation stores the score and, when it is the lowest seen so far, records the current
 * genes as the personal best. MoveTowards pulls each gene toward that best and toward a given
 * leader, with the velocity clamped.
 */
namespace Optimization.Representation
{
	/// <summary>
	/// Particle of swarm optimization process.
	/// </summary>
	internal class Particle:Chromosome
	{

		private static double maxVelocity = 2.0;
		private static double partToMove = 1.0;

		internal static double MaxVelocity
		{
			get
			{
				return maxVelocity;
			}
			set
			{
				maxVelocity = value;
			}
		}

		internal static double PartToMove
		{
			get
			{
				return partToMove;
			}
			set
			{
				partToMove = value;
			}
		}
	
		private double[] personalBest;
		private double[] velocity;
		private double inertiaFactor;
		private double globalGravityFactor;
		private double localGravityFactor;


		internal double Inertia
		{
			get
			{
				return inertiaFactor;
			}
			set
			{
				inertiaFactor = value;
			}
		}

		internal Particle(int genes, double[] gmin, double[] gmax, int[] precision,	double inertia, double globalGravity, double localGravity)
			:base(genes,gmin,gmax,precision)
		{
			// Slot 0 holds the best score and starts at double.MaxValue, so any finite first score
			// replaces it. Slots 1 to genes hold the genes of that best position.
			personalBest=new double[genes+1];
			personalBest[0]=double.MaxValue;
			velocity=new double[genes];
			inertiaFactor=inertia;
			globalGravityFactor=globalGravity;
			localGravityFactor=localGravity;
		}



		/// <summary>
		/// The copy takes bounds, precisions and factors from src but not its genes, velocity or
		/// personal best; the base constructor draws new random genes.
		/// </summary>
		internal Particle(Particle src):this(src.Length,src.MinimumBounds,src.MaximumBounds,src.PrecisionValues,src.inertiaFactor,src.globalGravityFactor,src.localGravityFactor)
		{
		}

		internal double Evaluation
		{
			get
			{
				return Score;
			}
			set
			{
				Score=value;
				if(Score<personalBest[0])
				{
					personalBest[0]=Score;
                    for (int i=0; i<GeneCount; i++)
					{
						personalBest[i+1]=Genes[i];
					}

				}
			}
		}
		internal void MoveTowards(Particle guru)
		{

			for(int i=0;i<GeneCount;i++)
			{
				// Each gene moves with probability PartToMove: a draw above it skips the gene, so
				// the default 1.0 moves every gene.
				if(partToMove<random.NextDouble())
					continue;
				velocity[i] = inertiaFactor * velocity[i]			// move = inertia * move +
					+ localGravityFactor * random.NextDouble() * (personalBest[i + 1] - Genes[i]) // gravity to personal best + 
					+ globalGravityFactor * random.NextDouble() * (guru[i] - Genes[i]); // gravity to global best


				// Clamps to ±MaxVelocity; with the default 2.0, a computed velocity of 3.5 becomes
				// 2.0.
				if(velocity[i]>maxVelocity)
					velocity[i]=maxVelocity;
				else if(velocity[i]<-maxVelocity)
					velocity[i]=-maxVelocity;

				// The Chromosome indexer clamps the new gene to its bounds or rounds it, while
				// velocity keeps the unclamped step.
				this[i]+=velocity[i];
			}
		}
		
	}
}
