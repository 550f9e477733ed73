namespace App.AutoTrading
{
    /// <summary>The strategies' model changed: what happened (action) to which element (a strategy) and what of it changed.</summary>
    public delegate void ModelChangedHandler(object sender, ModelAction action, object element, ModelChangeType changesType);
}
