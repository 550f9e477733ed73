namespace TradingIdeas
{
    /// <summary>
    /// The panel-base state under the names the ideas panel's setup (createSingletonInstance) uses; the
    /// notifications panel's CreatePanel takes the same steps under the base's own names.
    /// </summary>
    partial class TradingIdeasPanelV2
    {

        /// <summary>The panel's size when it is not docked (the base's detached size, SetDetachedSize).</summary>
        internal System.Drawing.Size PanelSize
        {
            set { SetDetachedSize(value); }
        }
    }
}
