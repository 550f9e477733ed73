namespace App.Panels
{
    /// <summary>
    /// A panel that follows the changes of a model of type T (the chart panel subscribes its MVCModelItemChanged to its
    /// chart's settings); a marker, no member is asked of it.
    /// </summary>
    internal interface IModelObserver<T>
    {
    }
}
