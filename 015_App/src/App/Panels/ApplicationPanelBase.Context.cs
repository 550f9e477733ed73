namespace App.Panels
{
    public abstract partial class ApplicationPanelBase
    {
        /// <summary>The panel's application context under the name the notifications and consensus panels use (= Core).</summary>
        protected Core2.AppContext Context
        {
            get { return Core; }
        }
    }
}
