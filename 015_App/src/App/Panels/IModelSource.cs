namespace App.Panels
{
    /// <summary>A panel that is the source of a model whose changes are keyed by T (the chart panel, over its chart's settings); a marker.</summary>
    internal interface IModelSource<T>
    {
    }
}
