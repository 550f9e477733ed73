namespace App.Panels
{
    /// <summary>A panel that listens to a model's changes keyed by T (its MVCModelItemChanged is subscribed to the model); a marker.</summary>
    internal interface IMVCModelListener<T>
    {
    }
}
