namespace App.Panels
{
    public abstract partial class ApplicationPanelBase
    {
        /// <summary>The toolbar's visibility under the name the script IDE's panels use (= ShowToolBar).</summary>
        public virtual bool ToolbarVisible
        {
            get { return ShowToolBar; }
            set { ShowToolBar = value; }
        }
    }
}
