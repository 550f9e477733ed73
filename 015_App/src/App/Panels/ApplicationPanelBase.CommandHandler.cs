namespace App.Panels
{
    /// <summary>
    /// The handler of the commands of the panel's tables (settings screen, column manager,
    /// alerts): the panel itself.
    /// </summary>
    public abstract partial class ApplicationPanelBase
    {
        public ApplicationPanelBase CommandHandler
        {
            get { return this; }
        }
    }
}
