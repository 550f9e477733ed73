namespace com.TalnoNor.Trading.controls.element
{
    public partial class UpdatePanelForStatusBar
    {
        /// <summary>ApplyTheme (the panel's icon and brushes from the theme) under the name the new status bar calls on a theme change.</summary>
        public void LoadImages()
        {
            ApplyTheme();
        }
    }
}
