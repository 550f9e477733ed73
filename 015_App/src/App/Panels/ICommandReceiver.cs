namespace App.Panels
{
    /// <summary>A panel that receives commands of kind T (the chart panel, the chart's commands); a marker.</summary>
    internal interface ICommandReceiver<T>
    {
    }
}
