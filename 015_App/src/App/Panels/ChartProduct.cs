namespace App.Panels
{
    /// <summary>The chart as a product of the terminal (the kind of product the chart panel follows); no member is asked of it yet.</summary>
    internal class ChartProduct
    {
    }
}
