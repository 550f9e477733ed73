namespace App.Panels
{
    /// <summary>A panel from which alerts of kind T are made (the chart panel: alerts set on its chart); a marker.</summary>
    internal interface IAlertSource<T>
    {
    }
}
