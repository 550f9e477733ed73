/*
 * Breeds a child chromosome by blending two parents gene by gene. The constructor sets
 * CrossoverType, whose setter binds the matching private method to the public Handler delegate
 * that callers invoke. The random generator is static, so all instances draw from one sequence.
 */
namespace GeneticOperators;

using Optimization.Representation;
using System;

/// <summary>
/// Crossover operation
/// </summary>
public class CrossoverOperator
{
    /// <summary>
    /// types of crossover
    /// </summary>
    public enum CrossoverKind
    {
        Uniform = 0
    }

    /// <summary>
    /// rand generator
    /// </summary>
    private static Random random = new Random();

    /// <summary>
    /// delegate
    /// </summary>
    public delegate void CrossoverHandler(Chromosome Src1, Chromosome Src2, ref Chromosome Res);

    /// <summary>
    /// crossover method
    /// </summary>
    public CrossoverHandler Handler;
    private CrossoverKind   crossType;

    /// <summary>
    /// Each child gene starts at the smaller parent gene and adds the parents' gap times a factor
    /// in [-0.5, 1.5). For example, parents 2 and 6 give a gap of 4 and a child anywhere in [0, 8).
    /// Results are not clamped to the chromosome bounds. The loop runs over Src1.Length genes, so
    /// Src2 and Res need at least that many.
    /// </summary>
    private void UniformMethod(Chromosome Src1, Chromosome Src2, ref Chromosome Res)
    {
        for(int i = 0, n = Src1.Length; i < n; i++)
        {
            Res[i] = Math.Min(Src1[i], Src2[i]) + Math.Abs(Src1[i] - Src2[i]) * (2.0 * random.NextDouble() - 0.5);
        }
    }
    /// <summary>
    /// Constuctor
    /// </summary>
    /// <param name="cType"></param>
    public CrossoverOperator(CrossoverKind cType)
    {
        CrossoverType = cType;
    }

    /// <summary>
    /// type of crossover
    /// </summary>
    public CrossoverKind CrossoverType
    {
        get
        {
            return crossType;
        }
        set
        {
            // The field is stored before the check, so a rejected value stays in crossType while
            // Handler keeps its previous delegate.
            crossType = value;

            if(crossType == CrossoverKind.Uniform)
            {
                Handler = new CrossoverHandler(this.UniformMethod);  
            }
            else
            {
                throw new ArgumentException("Invalid type of crossover.");
            }
        }
    }



}
