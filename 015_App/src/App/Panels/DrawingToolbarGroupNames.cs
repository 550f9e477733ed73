namespace App.Panels
{
    /// <summary>The chart panel adds a drawing group with its buttons listed one by one (the strip's AddGroup takes them as an array).</summary>
    public static class DrawingToolbarGroupNames
    {
        public static void AddGroup(this global::OrderEntry2.DrawingToolbar toolbar, global::com.TalnoNor.Trading.cache.Tools.DataCacheToolGroup group, params global::OrderEntry2.DrawingToolbarButton[] buttons)
        {
            toolbar.AddGroup(group, buttons);
        }
    }
}
