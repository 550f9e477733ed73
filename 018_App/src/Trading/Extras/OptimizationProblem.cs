namespace Trading.Extras;
using System;
using System.IO;
using System.Collections;
using Optimization.Representation;

/// <summary>
/// Abstract class for optimization
/// </summary>
public abstract class OptimizationProblem
{
    /// <summary>
    /// file name
    /// </summary>
    protected string   fileName;

    /// <summary>
    /// instance id
    /// </summary>
    protected int      instanceId;

    /// <summary>
    /// dimension
    /// </summary>
    protected int      variableCount;

    /// <summary>
    /// current iteration
    /// </summary>
    protected int      iteration;

    /// <summary>
    /// mins
    /// </summary>
    protected double[] lowerBounds;

    /// <summary>
    /// maximums
    /// </summary>
    protected double[] upperBounds;

    /// <summary>
    /// integer variables
    /// </summary>
    protected int[]    integerVariables;

    /// <summary>
    /// precision
    /// </summary>
    protected double   tolerance;

    /// <summary>
    /// a result
    /// </summary>
    protected double[] solution;

    /// <summary>
    /// maximizing
    /// </summary>
    protected bool     isMaximizing;

    /// <summary>
    /// converged
    /// </summary>
    protected bool     isConverged;

    /// <summary>
    /// first derivate
    /// </summary>
    protected double[] gradient;

    /// <summary>
    /// status of bounds loading
    /// </summary>
    protected int      loadStatus;

    /// <summary>
    /// bounds read from file
    /// </summary>
    protected double[] bounds;

    /// <summary>
    /// scale
    /// </summary>
    protected double   scale;

    /// <summary>
    /// optimization mode
    /// </summary>
    public ServiceMode Mode;

    /// <summary>
    /// Starts as a 0 by 0 array, not null.
    /// </summary>
    private double[,]  matrix;

    /// <summary>
    /// Subclasses supply the score; callers use Evaluate, which applies the sign for the mode.
    /// </summary>
    protected abstract double SuitabilityFunction(Chromosome xChr);

    /// <summary>
    /// constructor
    /// </summary>
    protected OptimizationProblem()
    {
        // -1 means no load has been attempted; LoadBounds sets 0 when the file is missing.
        loadStatus       = -1;
        integerVariables = new int[0];
        matrix           = new double[0, 0];
    }

    /// <summary>
    /// loads bounds from file
    /// </summary>
    /// <param name="path"></param>
    protected void LoadBounds(string path)
    {
        bounds = null;

        // The path is joined without a separator, so it must end with one. For example, "opt/" and
        // "Model" give "opt/Model(Bounds).txt".
        if(!File.Exists(path + FileName + "(Bounds).txt"))
        {
          loadStatus = 0;
          return;
        }

        string[] words = File.ReadAllText(path + FileName + "(Bounds).txt")
            .Split(new char[]{'\n'});
                
        // A trailing newline adds an empty last element. With three variables, "1\n2\n3\n" splits
        // into 4 parts and loads, while "1\n2\n3" splits into 3, sets loadStatus to 2 and leaves
        // bounds null.
        if(words.Length <= VariableCount)
        {
            loadStatus = words.Length - 1;
        }
        else
        {
            bounds   = new double[variableCount];
                
            for(int i = 0; i < variableCount; i++)
            {
                // Parsing uses the current culture and throws on a malformed line. Trailing
                // whitespace such as a carriage return is accepted, and lines past variableCount
                // are ignored.
                bounds[i] = double.Parse(words[i]);
            }
        }
    }

    /// <summary>
    /// result
    /// </summary>
    public double[] Solution
    {
      get { return solution; }
    }

    /// <summary>
    /// bounds read from file
    /// </summary>
    public double[] Bounds
    {
      get { return bounds; }
      set { bounds = value; }
    }

    /// <summary>
    /// converged
    /// </summary>
    public bool IsConverged
    {
      get { return isConverged; }
    }

    /// <summary>
    /// maximizing
    /// </summary>
    public bool IsMaximizing
    {
      get { return isMaximizing; }
      set { isMaximizing = value; }
    }

    /// <summary>
    /// file name
    /// </summary>
    public string FileName
    {
      get { return fileName; }
    }

    /// <summary>
    /// display name
    /// </summary>
    public string DisplayName
    {
      // A type named Foo with instance id 3 gives "Foo-3".
      get { return GetType().Name + "-" + instanceId.ToString(); }
    }

    /// <summary>
    /// instance id
    /// </summary>
    public int InstanceId
    {
      get { return instanceId; }
    }

    /// <summary>
    /// dimension
    /// </summary>
    public int VariableCount
    {
      get { return variableCount; }
    }

    /// <summary>
    /// current iteration
    /// </summary>
    public int Iteration
    {
      get { return iteration; }
      set { iteration = value; }
    }

    /// <summary>
    /// mins
    /// </summary>
    public double[] LowerBounds
    {
      get { return lowerBounds; }
    }

    /// <summary>
    /// maximums
    /// </summary>
    public double[] UpperBounds
    {
      get { return upperBounds; }
    }

    /// <summary>
    /// integer variables
    /// </summary>
    public int[] IntegerVariables
    {
      get { return integerVariables; }
    }

    /// <summary>
    /// best result
    /// </summary>
    public double[] BestSolution
    {
      // This is the same array as Solution.
      get { return solution; }
    }

    /// <summary>
    /// the method for calc a first derivate
    /// </summary>
    /// <param name="xChr"></param>
    /// <returns></returns>
    public virtual double[] FirstDerivate(Chromosome xChr)
    {
      // Returns null unless a subclass fills gradient.
      return gradient;
    }

    public double Evaluate(Chromosome xChr)
    {
      // Any mode other than the default negates the score, so the search always runs in one
      // direction.
      if(Mode != default(ServiceMode))
        return(- SuitabilityFunction(xChr));
      else
        return(SuitabilityFunction(xChr));

    }

    public virtual Hashtable Properties
    {
        get
        {
            // A new table is built on each read, so editing it has no effect until it is assigned
            // back.
            return new Hashtable
            {
                ["Optimize"] = (int)(Mode)
            };
        }
        set
        {
            // A missing "Optimize" key reads as null, and Convert.ToInt32 turns that into 0, the
            // default mode.
            Mode = (ServiceMode)(Convert.ToInt32(value["Optimize"]));
        }

    }

    /// <summary>
    /// bounds matrix
    /// </summary>
    public double[, ] Matrix
    {
      get { return matrix; }
      set { matrix = value; }
    }

    /// <summary>
    /// Does nothing here; subclasses may block until the current iteration ends.
    /// </summary>
    public virtual void WaitForEnditeration()
    {
    }
}
