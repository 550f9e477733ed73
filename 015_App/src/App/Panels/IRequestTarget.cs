namespace App.Panels
{
    /// <summary>A panel that receives the results of its requests, of kind T (the chart panel: the chart data it asks for); a marker.</summary>
    internal interface IRequestTarget<T>
    {
    }
}
