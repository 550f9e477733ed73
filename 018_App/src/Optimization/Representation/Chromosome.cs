using System;

namespace Optimization.Representation
{
    /// <summary>
    /// Provides base class for individ.
    ///  This calss is base for selection operator and optimiztion method.
    /// </summary>
    public class Chromosome : IComparable, ICloneable
    {
        /// <summary>
        /// Used by the parameterless constructor, which allocates no gene or bound arrays, so such
        /// an instance has a count but no storage.
        /// </summary>
        protected static int DefaultGeneCount = 2;
        /// <summary>
        /// Fallback number of decimal places for any gene beyond the end of the precision array
        /// passed in.
        /// </summary>
        protected static int DefaultPrecision = 12;

        /// <summary>
        /// Shared by all instances and subclasses, so random initial genes and particle moves draw
        /// from one sequence.
        /// </summary>
        protected static System.Random random = new System.Random();

        protected int GeneCount;
        protected double[] Genes;
        protected double[] MinBounds;
        protected double[] MaxBounds;
        protected int[] Precisions;
        protected double Score;
        protected double[] Gradient;

        private object tag;

        /// <summary>
        /// Construct individual with defined count of genes and constraits for genes denoted by <paramref name="gmin"/>, <paramref name="gmax"/> 
        /// and optional precison for genes <paramref name="precision"/>  
        /// </summary>
        /// <param name="genes"> count genes</param>
        /// <param name="gmin"> array of min constraits for genes</param>
        /// <param name="gmax"> array of max constraits for genes</param>
        /// <param name="precision">  array of precison for genes</param>
        internal Chromosome(int genes, double[] gmin, double[] gmax, int[] precision)
        {
            // Gene count must be at least one; zero or negative throws before any array is
            // allocated.
            if (genes > 0)
                GeneCount = genes;
            else
                throw new System.ArgumentException("Invalid genes count value");

            // Bound arrays may be longer than the gene count but never shorter; extra entries are
            // ignored.
            if ((genes > gmin.Length) || (genes > gmax.Length))
                throw new System.ArgumentException("Gene's constraitions doesn't not compartable");

            Precisions = new int[GeneCount];
            Genes = new double[GeneCount];
            MinBounds = new double[GeneCount];
            MaxBounds = new double[GeneCount];
            for (int i = 0; i < GeneCount; i++)
            {
                // The precision array may be shorter than the gene count; missing entries get the
                // default of 12 decimals.
                Precisions[i] = i < precision.Length ? precision[i] : DefaultPrecision;

                // Equal bounds are accepted and pin the gene to a single value.
                if (gmin[i] > gmax[i])
                    throw new System.ArgumentException("Max bound is less or equal min bound");

                // Bounds are rounded to the gene's precision, e.g. 1.2345 with precision 2 becomes
                // 1.23.
                MinBounds[i] = Math.Round(i <= gmin.Length ? gmin[i] : Double.NegativeInfinity, Precisions[i]);
                MaxBounds[i] = Math.Round(i <= gmax.Length ? gmax[i] : Double.PositiveInfinity, Precisions[i]);
                // Starts each gene at a uniform random point between the bounds; the setter then
                // clamps and rounds it.
                this[i] = gmin[i] + random.NextDouble() * (gmax[i] - gmin[i]);
            }
        }

        /// <summary>
        /// Construct individ with default count of genes and with null constraits for genes.
        /// </summary>
        internal Chromosome()
        {
            GeneCount = DefaultGeneCount;
        }

        /// <summary>
        /// Construct copy of instance.
        /// </summary>
        /// <param name="src">  instance to be copied. </param>
        internal Chromosome(Chromosome src):this(src.GeneCount, src.MinBounds, src.MaxBounds, src.Precisions)
        {
            for (int i = 0; i < GeneCount; i++)
                Genes[i] = src.Genes[i];
        }

        /// <summary>
        /// Denotes access to values of genes.
        /// </summary>
        public double this[int index]
        {
            get
            {
                if ((index >= 0) && (index < GeneCount))
                    return Genes[index];
                else
                    throw new System.ArgumentException("Invalid gene's index!");
            }

            // Out-of-range indices are silently ignored on write, while the getter throws for the
            // same index.
            set
            {
                if ((index < 0) || (index >= GeneCount))
                    return;

                // Clamped values are stored as the bound itself, which was already rounded in the
                // constructor.
                if (value < MinBounds[index])
                    Genes[index] = MinBounds[index];
                else if (value > MaxBounds[index])
                    Genes[index] = MaxBounds[index];
                else
                    Genes[index] = Math.Round(value, Precisions[index]);
            }
        }

        /// <summary>
        /// Denotes count genes.
        /// </summary>
        internal int Length
        {
            get { return GeneCount; }
        }

        /// <summary>
        /// Returns the live array, so writes through it change this chromosome's bounds.
        /// </summary>
        internal double[] MinimumBounds
        {
            get { return MinBounds; }
        }

        internal int[] PrecisionValues
        {
            get { return Precisions; }
        }

        internal double[] MaximumBounds
        {
            get { return MaxBounds; }
        }

        /// <summary>
        /// Denotes individ fitness function value.
        /// </summary>
        public double Fitness
        {
            get { return Score; }
            set { Score = value; }
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="Chromosome"/>.
        ///  </summary>
        ///  <returns>
        /// true if the specified object is equal to the current individual; otherwise, false.
        /// </returns>
        ///  <param name="obj">The object to compare with the current object. </param><filterpriority>2</filterpriority>
        public override bool Equals(object obj)
        {
            // A non-chromosome argument is reported as unequal through the cast failure below, not
            // by an exception.
            if (obj == null)
                return false;
            try
            {
                Chromosome objAsIndivid = (Chromosome) obj;
                if (!GeneCount.Equals(objAsIndivid.GeneCount))
                    return false;
                if (!Score.Equals(objAsIndivid.Fitness))
                    return false;
                // Arrays compare by reference here, so two chromosomes are equal only if they
                // share the same gene and bound arrays.
                if (!Genes.Equals(objAsIndivid.Genes))
                    return false;
                if (!MinBounds.Equals(objAsIndivid.MinBounds))
                    return false;
                if (!MaxBounds.Equals(objAsIndivid.MaxBounds))
                    return false;
            }
            catch (InvalidCastException)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        public override int GetHashCode()
        {
            // Uses only the score and the first gene; the cast truncates toward zero.
            return (int)(Score * Genes[0]*1e6 + Score + Genes[0]);
        }

        /// <summary>
        /// Compares the current instance with another object of the same type and returns an integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the other object . 
        ///  </summary>
        ///  <returns>
        /// A signed number indicating the relative values of this instance and the <paramref name="o"/> parameter. Less than zero This instance is less than <paramref name="o"/>. Zero This instance is equal to <paramref name="o"/>. Greater than zero This instance is greater than <paramref name="o"/>.
        ///  </returns>
        ///  <param name="o">An object to compare with this instance.</param><exception cref="T:System.ArgumentException"><paramref name="o"/> does not have the same type as this instance.</exception>
        public int CompareTo(object o)
        {
            Chromosome o2 = o as Chromosome;
            if (o2 == null) throw new ArgumentException("Invalid argument type");
            // Orders by fitness alone, ascending, so lower scores sort first.
            return Score.CompareTo(o2.Score);
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        public object Clone()
        {
            // Builds a fresh chromosome with random genes, then overwrites them, so the copy keeps
            // the source genes exactly.
            Chromosome newIndivid = new Chromosome(GeneCount, MinBounds, MaxBounds, Precisions);
            for (int i = 0; i < GeneCount; i++)
                newIndivid.Genes[i] = Genes[i];
            newIndivid.Score = Score;
            // The tag object is shared, not copied.
            newIndivid.Tag = Tag;
            return newIndivid;
        }
        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        public override string ToString()
        {
            // Each gene is followed by two spaces, including the last one.
            string s = "";
            for (int i = 0; i < Genes.Length; i++)
                s += string.Format("{0:G}  ", Genes[i]);
            return s;
        }

        /// <summary>
        /// Additional paraments for individ's, which uses in optimization procedure.
        /// </summary>
        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        /// <summary>
        /// Test equals individuals.
        /// </summary>
        public static bool IsSameAs(Chromosome chr1, Chromosome chr2)
        {
            // The first argument must be non-null; a null second argument returns false.
            return chr1.Equals(chr2);
        }

        /// <summary>
        /// Tests non-equal of two individuals.
        /// </summary>
        /// <param name="chr1"> first individual to test.</param>
        /// <param name="chr2"> second individual to test.</param>
        /// <returns>True if instances is not equal.</returns>
        public static bool IsNotSameAs(Chromosome chr1, Chromosome chr2)
        {
            return !(chr1.Equals(chr2));
        }

        /// <summary>
        /// Compares the fitness function values. 
        /// </summary>
        public static bool IsWorseThan(Chromosome chr1, Chromosome chr2)
        {
            // Lower score counts as better throughout, so these comparisons assume minimisation.
            return (chr1.Score > chr2.Score);
        }

        /// <summary>
        /// Compares the fitness function values.        
        /// </summary>
        public static bool IsBetterThan(Chromosome chr1, Chromosome chr2)
        {
            return (chr1.Score < chr2.Score);
        }

        /// <summary>
        /// Compares the fitness function values.
        /// </summary>     
        public static bool IsWorseOrEqualTo(Chromosome chr1, Chromosome chr2)
        {
            return (chr1.Score >= chr2.Score);
        }

        /// <summary>
        /// Compares the fitness function values. 
        /// </summary>
        public static bool IsBetterOrEqualTo(Chromosome chr1, Chromosome chr2)
        {
            return (chr1.Score <= chr2.Score);
        }

        /// <summary>
        /// Geometrical summation, each gene of individual chr1 sum with corresponding gene of other individual chr2/
        /// </summary>
        public static Chromosome Add(Chromosome chr1, Chromosome chr2)
        {
            // The copy constructor copies chr1's genes, so the result starts from chr1's point.
            Chromosome res = new Chromosome(chr1);
            for (int i = 0; i < res.Genes.Length; i++)
                res[i] += chr2[i];                       
            return res;
        }

        /// <summary>
        /// Inside multiliplication scalar and individ. 
        /// </summary>
        public static Chromosome Scale(double mul, Chromosome chr)
        {
            // As in Add, the result starts from chr's genes.
            Chromosome res = new Chromosome(chr);
            for (int i = 0; i < res.Genes.Length; i++)
                res[i] *= mul;
            return res;        
        }

        /// <summary>
        /// Inside multiliplication scalar and individ. 
        /// </summary>
        public static Chromosome Scale(Chromosome chr, double mul)
        {
            Chromosome res = new Chromosome(chr);
            for (int i = 0; i < res.Genes.Length; i++)
                res[i] *= mul;
            return res;
        }
    }
}
