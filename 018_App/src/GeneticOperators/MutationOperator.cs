/*
 * Mutates a chromosome by rewriting randomly chosen genes with one of four schemes. The
 * constructor stores the gene count and then sets MutationType, whose setter binds the chosen
 * private method to the public Mutator delegate. Each method draws MutationGeneCount indices with
 * replacement and writes only those indices of Res. Every other gene of Res keeps whatever Res
 * already held. Steps are scaled by each gene's MaximumBounds minus MinimumBounds, and all
 * instances share one static random generator.
 */
namespace GeneticOperators;

using System;
using Optimization.Representation;

/// <summary>
/// Mutation operation
/// </summary>
public class MutationOperator
{
    /// <summary>
    /// types of mutation
    /// </summary>
    public enum MutationKind
    {
        Uniform = 0,
        Delta = 1,
        Polynomial = 2,
        Gaussian = 3
    }

    /// <summary>
    /// rand generator
    /// </summary>
    private static Random random = new Random();

    /// <summary>
    /// delegate
    /// </summary>
    public delegate void MutationHandler(Chromosome Src, ref Chromosome Res);

    /// <summary>
    /// This is the number of index draws per call. Because indices can repeat, fewer distinct genes
    /// may change.
    /// </summary>
    private int              mutationGene;
    private MutationKind     mutationType;

    private void UniformMethod(Chromosome Src, ref Chromosome Res)
    {
        int gene;

        for(int i = 0, n = mutationGene; i < n; i++)
        {
            gene   = random.Next(0, Src.Length);

            // The chosen gene is replaced by a uniform value in [min, max), ignoring its current
            // value.
            Res[gene] = Src.MinimumBounds[gene]
                + random.NextDouble() * (Src.MaximumBounds[gene] - Src.MinimumBounds[gene]);
        }
    }

    private void NonUniformMethod(Chromosome Src, ref Chromosome Res)
    {
        int    gene;
        double centuries;

        for(int i = 0, n = mutationGene; i < n; i++)
        {
            gene       = random.Next(0, Src.Length);
            centuries  = 0.0;

            // Each of the 16 binary fractions 2^-j is added with probability 1/16, so centuries
            // lies in [0, 1). For example, hits at j=1 and j=3 give 0.625, and a gene range of 10
            // then moves the gene by 0.625.
            for(int j = 1; j < 17; j ++)
            {
                if(random.NextDouble() <= 1.0/16.0)
                {
                    centuries += Math.Pow(2.0, -j);
                }
            }
            // The sign is chosen 50/50, and the step is at most a tenth of the range. The result
            // is not clamped to the bounds.
            if(random.NextDouble() <= 0.5)
            {
                Res[gene] = Src[gene] + (Src.MaximumBounds[gene] - Src.MinimumBounds[gene])
                    * centuries / 10.0;
            }
            else
            {
                Res[gene] = Src[gene] - (Src.MaximumBounds[gene] - Src.MinimumBounds[gene])
                    * centuries / 10.0;
            }
        }
    }

    private void DerivativeMethod(Chromosome Src, ref Chromosome Res)
    {
        // The exponent is drawn once per call, an integer in [101, 10000], and is shared by every
        // gene mutated in this call.
        double n    = random.Next(101, 10001);
        int    gene;
        double r;
        double pw;
        double delta;
            
        for(int i = 0; i < mutationGene; i++)
        {
            gene    = random.Next(0, Src.Length);
            r       = random.NextDouble();
            // pw is the gene's distance to its nearer bound as a fraction of the range, for
            // example 0.5 at the midpoint and 0 at either bound.
            pw      = Math.Min((Src[gene] - Src.MinimumBounds[gene]) / (Src.MaximumBounds[gene] - Src.MinimumBounds[gene]), 
                (Src.MaximumBounds[gene] - Src[gene]) / (Src.MaximumBounds[gene] - Src.MinimumBounds[gene]));
            pw      = Math.Pow(1.0 - pw, n);
            // When r is at most 0.5, delta is at most 0, and above 0.5 it is at least 0. At the
            // midpoint with n=101 and r=0.25, (0.5)^101 is negligible, so delta ≈ 0.5^(1/101) - 1
            // ≈ -0.0068, which is about -0.7% of the range.
            delta   = (r <= 0.5) ? Math.Pow(2.0*r + (1.0 - 2.0*r)*pw, 1.0/n) - 1.0 :
                1.0 - Math.Pow(2.0*(1.0 - r) + 2.0*(r - 0.5)*pw, 1.0/n);

            Res[gene]  = Src[gene] + delta * (Src.MaximumBounds[gene] - Src.MinimumBounds[gene]);
        }
    }

    private void GaussianMethod(Chromosome Src, ref Chromosome Res)
    {
        int    gene;
        double normal;

        for(int i = 0; i < mutationGene; i++)
        {
            // Inside the draw, 1.0 - NextDouble() lies in (0, 1], so the logarithm never receives
            // zero.
            gene    = random.Next(0, Src.Length);
            // A standard normal draw (Box-Muller); the step's deviation is a tenth of the gene's range.
            normal  = Math.Sqrt(-2.0 * Math.Log(1.0 - random.NextDouble())) * Math.Cos(2.0 * Math.PI * random.NextDouble());
            Res[gene] = Src[gene] + normal * (Src.MaximumBounds[gene] - Src.MinimumBounds[gene]) / 10.0;
        }
    }

    /// <summary>
    /// constructor
    /// </summary>
    /// <param name="mType"></param>
    /// <param name="mMutationGene"></param>
    public MutationOperator(MutationKind mType, int mMutationGene)
    {
        // No validation is done here. Zero or a negative count makes every method loop zero times
        // and leave Res untouched.
        mutationGene = mMutationGene;
        MutationType  = mType;
    }

    /// <summary>
    /// type of mutation
    /// </summary>
    public MutationKind MutationType
    {
        get
        {
            return mutationType;
        }
        set
        {
            try { 
                mutationType = value;
            }
            catch {
                throw new ArgumentException("Unknown mutation type");
            }

            // A value outside the four kinds hits the default case and leaves Mutator unchanged,
            // which is still null when this runs from the constructor.
            switch(mutationType)
            {
                default:  
                    break;
                case MutationKind.Uniform:
                    Mutator = new MutationHandler(this.UniformMethod);
                    break;
                case MutationKind.Delta:
                    Mutator = new MutationHandler(this.NonUniformMethod);
                    break;
                case MutationKind.Polynomial:
                    Mutator = new MutationHandler(this.DerivativeMethod);
                    break;
                case MutationKind.Gaussian:
                    Mutator = new MutationHandler(this.GaussianMethod);
                    break;
            }

        }
    }

    /// <summary>
    /// number of mutated genes
    /// </summary>
    public int MutationGeneCount
    {
        get
        {
            return mutationGene;
        }
        set
        {
            // Changing the count takes effect on the next Mutator call, with no rebinding needed.
            mutationGene = value;
        }
    }

    /// <summary>
    /// mutation method
    /// </summary>
    public MutationHandler Mutator;
}
