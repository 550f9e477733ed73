namespace Optimization
{
    /// <summary>
    /// The plan of a strategy optimization: a grid with one row per individual of a generation and one column per
    /// optimized input (the cells are the values to test, filled as the search goes).
    /// </summary>
    internal class OptimizationPlan
    {
        internal OptimizationPlan(int individuals, int inputs)
        {
            Grid = new PlanGrid(individuals, inputs);
        }

        internal PlanGrid Grid { get; private set; }

        internal class PlanGrid
        {
            private readonly object[,] cells;

            internal PlanGrid(int rows, int columns)
            {
                cells = new object[System.Math.Max(rows, 0), System.Math.Max(columns, 0)];
            }

            /// <summary>The cells, [individual, input].</summary>
            internal object[,] GetCells()
            {
                return cells;
            }
        }
    }
}
