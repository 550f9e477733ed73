/*
 * IDataSeriesSource adds refresh, a readiness check, a source chromosome and a matrix to
 * IDataBag's Hashtable.
 */
namespace Optimization.Algorithms
{
	public interface IDataSeriesSource : IDataBag
	{
		void Refresh();
		bool IsReady();
		Optimization.Representation.Chromosome Source { get; }
		double[,] Matrix { get; }
		Trading.Extras.OptimizationProblem Scale { get; set; }
	}

	public interface IDataBag
	{
		System.Collections.Hashtable Values { get; set; }
	}
}
